/*
 * Builds the slide for moves received from a friend, using the sender's avatar. Its title and
 * subtitle are fixed English text, and its accept action writes a log line.
 */
using System;
using I2.Loc;
using UnityEngine;
using UserInterface.MessageSlide;


public class MovesMessageLogic : MessageLogic
{
    public override string MessageTitle
    {
        get
        {
            return "Moves Recieved";
        }
    }

    public override MessageSlideData CreateMessageData(LinkedMessage linkedMessage)
    {
        var title = MessageTitle;
        // These are literal strings, not looked up through ScriptLocalization the way the other
        // handlers' texts are.
        var subtitle = "Click to return the favour";
        var pic = linkedMessage.sender.Avatar.SpriteFromTexture();
        Action<bool> onAccept = delegate(bool acceptAll) {
            Debug.Log("Need to add moves");
        };

        var icon = GetMessageSprite("MovesGiven");
        return CreateMessageData(title, subtitle, pic, onAccept, icon, "MSGS_Accept", linkedMessage.message, linkedMessage.sender.Id);
    }
}
