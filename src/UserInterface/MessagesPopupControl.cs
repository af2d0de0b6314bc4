/*
 * Lists linked messages in the popup. FetchMessages snapshots SocialConduit's messages into an
 * array and spawns one slide per message into a parallel array of GameObjects, so index i in both
 * refers to the same message. AcceptAll applies every slide still alive. Close refreshes the
 * message indicator count before closing.
 */
using System.Collections.Generic;
using UnityEngine;
using UserInterface.MessageSlide;
using UserInterface.System;

namespace UserInterface
{
    public class MessagesPopupControl : AnimatedPopupControl
    {
        [SerializeField]
        private Transform _contentHolder;

        private LinkedMessage[] _messages;
        private GameObject[] _messageObjs;

        public void FetchMessages()
        {
            LayoutMessages(SocialConduit.LinkedMessages);
        }

        private void LayoutMessages(List<LinkedMessage> messages)
        {
            // ToArray copies the list, so later changes to SocialConduit's list do not change this
            // array's indices.
            _messages = messages.ToArray();
            _messageObjs = new GameObject[_messages.Length];

            for (int i = 0; i < messages.Count; i++)
            {
                LayoutMessage(messages[i], i);
            }
        }

        private void LayoutMessage(LinkedMessage linkedMessage, int index)
        {
            if (_contentHolder == null)
            {
                // Without a content holder the slot stays null, which the loops below treat like
                // an already handled message.
                return;
            }

            MessageSlideData data = MessageTypes.GetData(linkedMessage);
            _messageObjs[index] = MessageSpawner.SpawnMessage(data, _contentHolder);
        }

        public override void Close()
        {
            if (IsAnimating)
            {
                return;
            }

            if (MessageIconListener.Instance != null)
            {
                // The indicator is refreshed before closing so it reflects messages removed by
                // accepting.
                MessageIconListener.Instance.UpdateIndicator(SocialConduit.MessageCount);
            }

            base.Close();
        }

        private void SaveRemainingMessages()
        {
            if (_messages == null)
            {
                return;
            }

            List<ParseModule.Message> retainedMessages = new List<ParseModule.Message>();

            for (int i = 0; i < _messageObjs.Length; i++)
            {
                // A slot compares equal to null once Unity has destroyed its slide, or if it was
                // never spawned, so only unhandled messages are kept.
                if (_messageObjs[i] != null)
                {
                    retainedMessages.Add(_messages[i].message);
                }
            }

            SocialConduit.ReturnRetainedMessages(retainedMessages);
        }

        public void AcceptAll()
        {
            if (IsAnimating)
            {
                return;
            }

            for (int i = 0; i < _messageObjs.Length; i++)
            {
                if (_messageObjs[i] != null)
                {
                    // Apply removes the message and calls Destroy, which Unity defers to the end
                    // of the frame, so later slots in this loop are unaffected.
                    MessageSlideControl messageControl = _messageObjs[i].GetComponent<MessageSlideControl>();
                    messageControl.Apply(true);
                }
            }
        }

        public void Okay()
        {
            if (IsAnimating)
            {
                return;
            }

            Close();
        }
    }
}
