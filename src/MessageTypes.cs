/*
 * Maps each message type string to one shared MessageLogic instance. Slide creation is dispatched
 * by the type carried on the message.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UserInterface;
using UserInterface.MessageSlide;


public static class MessageTypes
{
    public static readonly Dictionary<string, MessageLogic> Messages = new Dictionary<string, MessageLogic>
    {
        { "Life", new LifeGivenMessageLogic() },
        { "LifeRequest", new LifeRequestedMessageLogic() },
        { "Moves", new MovesMessageLogic() },
        { "Challenge", new ChallengeMessageLogic() },
        { "Unlock", new UnlockReceivedMessageLogic() },
        { "UnlockRequest", new UnlockRequestMessageLogic() },
        { "Support", new SupportMessageLogic() },
    };

    public static MessageSlideData GetData(LinkedMessage linkedMessage)
    {
        // A type missing from the dictionary makes the indexer throw KeyNotFoundException, so
        // every type that arrives needs an entry above.
        return Messages[linkedMessage.message.type].CreateMessageData(linkedMessage);
    }
}
