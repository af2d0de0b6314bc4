/*
 * Everything one slide-in message needs: title and text, a picture or icon, a button label, an
 * accept callback, and optionally a game message and avatar id.
 */
using System;
using UnityEngine;

namespace UserInterface.MessageSlide
{
    public enum MessageSlideType
    {
        Generic
    }

    public struct MessageSlideData
    {
        public string title;
        public string text;
        public Sprite pic;
        public MessageSlideType type;
        public Action<bool> onAccept;
        public GameObject icon;
        public string buttonText;
        public ParseModule.Message message;
        public string avatarId;
    }
}
