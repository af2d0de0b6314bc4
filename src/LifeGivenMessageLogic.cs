/*
 * Builds the slide for a life sent by a friend. It uses the sender's first name and avatar, and
 * its accept action adds one life through LifeTracker.
 */
using System;
using I2.Loc;
using UnityEngine;
using UserInterface.MessageSlide;


public class LifeGivenMessageLogic : MessageLogic
{
    public override string MessageTitle
    {
        get
        {
            return ScriptLocalization.Get("MSGS_LifeGot");
        }
    }

    public override MessageSlideData CreateMessageData(LinkedMessage linkedMessage)
    {
        var title = MessageTitle;
        var subtitle = string.Format(ScriptLocalization.Get("MSGS_LifeGotSubtext"), FirstName(linkedMessage.sender.Name));
        var pic = linkedMessage.sender.Avatar.SpriteFromTexture();
        // This ignores acceptAll, unlike the challenge action, so an accept-all also grants the
        // life.
        Action<bool> onAccept = delegate(bool acceptAll) {
            LifeTracker.Instance.AddLife(1);
        };
        var icon = GetMessageSprite("LifeGiven");

        return CreateMessageData(title, subtitle, pic, onAccept, icon, "MSGS_Accept", linkedMessage.message, linkedMessage.sender.Id);
    }
}
