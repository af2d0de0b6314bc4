/*
 * Creates one message slide. It loads the "MessageSlide" prefab, instantiates it under the given
 * parent, runs Init with the data and returns its GameObject. If the prefab is missing or fails to
 * instantiate, it logs and returns null, and callers store that null.
 */
using UnityEngine;
using UserInterface.System;

namespace UserInterface.MessageSlide
{
    public static class MessageSpawner
    {
        public static GameObject SpawnMessage(MessageSlideData data, Transform parentTransform)
        {
            MessageSlideControl messageResource = Resources.Load<MessageSlideControl>("MessageSlide");

            if (messageResource == null)
            {
                Debug.LogError("Could not find message slide in resources!");
                return null;
            }

            MessageSlideControl messageSlide = MonoBehaviour.Instantiate(messageResource);

            if (messageSlide == null)
            {
                Debug.LogError("Failed to spawn message slide!");
                return null;
            }

            Transform slideTransform = messageSlide.transform;
            // The slide is parented before Init, and false keeps the prefab's local layout under
            // the parent.
            slideTransform.SetParent(parentTransform, false);
            messageSlide.Init(data);
            return messageSlide.gameObject;
        }
    }
}
