/*
 * Builds the slide for a friend asking for an unlock. Accepting replies with an "Unlock" message
 * through SocialConduit, and the button is labelled with the "MSGS_Send" key.
 */
using System;
using I2.Loc;
using ParseModule;
using UnityEngine;
using UserInterface.MessageSlide;


public class UnlockRequestMessageLogic : MessageLogic
{
    public override string MessageTitle
    {
        get
        {
            return ScriptLocalization.Get("MSGS_UnlockReq");
        }
    }

    public override MessageSlideData CreateMessageData(LinkedMessage linkedMessage)
    {
        var title = MessageTitle;
        var subtitle = string.Format(ScriptLocalization.Get("MSGS_UnlockReqSub"), FirstName(linkedMessage.sender.Name));
        var pic = linkedMessage.sender.Avatar.SpriteFromTexture();
        Action<bool> onAccept = delegate(bool acceptAll) {
            // The reply is addressed to message.senderId rather than sender.Id. acceptAll is
            // ignored, so accept-all replies to every requester.
            SocialConduit.SendMessage(linkedMessage.message.senderId, new Message("Unlock"));
        };

        var icon = GetMessageSprite("UnlockRequest");
        return CreateMessageData(title, subtitle, pic, onAccept, icon, "MSGS_Send", linkedMessage.message, linkedMessage.sender.Id);
    }
}
