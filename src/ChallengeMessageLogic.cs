/*
 * Turns an incoming challenge into a message slide. The message payload is deserialized as a
 * LevelData, and the subtitle names both the sender's first name and that level. Accepting the
 * slide starts the level in a new GameState. When the payload fails to parse, the subtitle falls
 * back to "a level" and accepting does nothing.
 */
using System;
using I2.Loc;
using UnityEngine;
using UserInterface.MessageSlide;
using UserInterface.System;


public class ChallengeMessageLogic : MessageLogic
{
    public override string MessageTitle
    {
        get
        {
            return ScriptLocalization.Get("MSGS_Challenge");
        }
    }

    public override MessageSlideData CreateMessageData(LinkedMessage linkedMessage)
    {
        var title = MessageTitle;
        var pic = linkedMessage.sender.Avatar.SpriteFromTexture();
        LevelData level;
        bool parsed = ParseLevelData(linkedMessage.message.payload, out level);
        // The challenger id is set even after a failed parse, in which case it lands on the empty
        // LevelData that ParseLevelData creates.
        level.challenger = linkedMessage.sender.Id;
        string levelRep = parsed ? GetLevelRepresentation(level) : "a level";
        var subtitle = string.Format(ScriptLocalization.Get("MSGS_ChallengeSubtext"), FirstName(linkedMessage.sender.Name), levelRep);

        // Returns early on accept-all, on an unparsed payload, or when Progress.CompareTo(level)
        // is negative. Only a single accept of a parsed level clears the popups and then switches
        // state, in that order.
        Action<bool> onAccept = delegate(bool acceptAll) {
            if (acceptAll || !parsed || StorageMediator.Progress.CompareTo(level) < 0)
                return;
            PopupMachine.ClearAll();
            StateMachine.LoadNewState(new GameState(level));
        };

        var icon = GetMessageSprite("Challenge");
        return CreateMessageData(title, subtitle, pic, onAccept, icon, "MSGS_Accept", linkedMessage.message, linkedMessage.sender.Id);
    }

    private bool ParseLevelData(string contents, out LevelData level)
    {
        // Any exception from deserialization is caught and turned into a new LevelData and false,
        // so a bad payload never escapes to the caller.
        try
        {
            level = FileIO.Deserialize<LevelData>(contents);
            return true;
        }
        catch (Exception)
        {
            level = new LevelData();
            return false;
        }
    }

    private string GetLevelRepresentation(LevelData data)
    {
        // The map and quest go through GlobalQuestNumber, and both numbers are shown one-based:
        // global quest 2 with level 0 gives "Quest 3 Puzzle 1".
        return string.Format("Quest {0} Puzzle {1}", MapConstants.GlobalQuestNumber(data.map, data.quest) + 1, data.level + 1);
    }
}
