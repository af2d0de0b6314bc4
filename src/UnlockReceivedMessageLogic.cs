/*
 * Builds the slide for an unlock sent by a friend. Accepting passes the sender's id to
 * GameStateController.UpdateFriendIDs.
 */
using System;
using I2.Loc;
using ParseModule;
using UnityEngine;
using UserInterface.MessageSlide;


public class UnlockReceivedMessageLogic : MessageLogic
{
    public override string MessageTitle
    {
        get
        {
            return ScriptLocalization.Get("MSGS_Unlock");
        }
    }

    public override MessageSlideData CreateMessageData(LinkedMessage linkedMessage)
    {
        var title = MessageTitle;
        var subtitle = string.Format(ScriptLocalization.Get("MSGS_UnlockSubtext"), FirstName(linkedMessage.sender.Name));
        var pic = linkedMessage.sender.Avatar.SpriteFromTexture();
        Action<bool> onAccept = delegate(bool acceptAll) {
            // acceptAll is ignored, so accepting all messages also records each sender's id.
            GameStateController.UpdateFriendIDs(linkedMessage.sender.Id);
        };

        var icon = GetMessageSprite("UnlockGiven");
        return CreateMessageData(title, subtitle, pic, onAccept, icon, "MSGS_Accept", linkedMessage.message, linkedMessage.sender.Id);
    }
}
