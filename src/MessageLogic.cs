/*
 * Base for the per-type message handlers. Each subclass supplies a title and packs its slide
 * through the protected CreateMessageData factory. All subclasses share one static icon cache and
 * a first-name helper.
 */
using System;
using System.Collections.Generic;
using ParseModule;
using UnityEngine;
using UserInterface.MessageSlide;


public abstract class MessageLogic
{
    public abstract string MessageTitle { get; }

    /// <summary>
    /// A subclass that does not override this returns default(MessageSlideData).
    /// </summary>
    public virtual MessageSlideData CreateMessageData(LinkedMessage linkedMessage) { return default(MessageSlideData); }

    protected MessageSlideData CreateMessageData(string title, string text, Sprite pic, Action<bool> onAccept, GameObject icon, string buttonText, Message message, string avatarId)
    {
        return new MessageSlideData
        {
            title = title,
            text = text,
            pic = pic,
            onAccept = onAccept,
            icon = icon,
            buttonText = buttonText,
            message = message,
            avatarId = avatarId,
        };
    }

    /// <summary>
    /// Shared by every subclass and keyed by the name loaded under the Resources folder
    /// "MessageIcons/". A failed load stores null, and because the key now exists, later calls
    /// return that null without loading again.
    /// </summary>
    private static Dictionary<string, GameObject> _sprites;
    protected GameObject GetMessageSprite(string sprite)
    {
        if (_sprites == null)
            _sprites = new Dictionary<string, GameObject>();

        if (!_sprites.ContainsKey(sprite))
            _sprites.Add(sprite, Resources.Load<GameObject>("MessageIcons/" + sprite));

        return _sprites[sprite];
    }

    protected string FirstName(string name)
    {
        // Splitting a non-null name on spaces always gives at least one element: "Ann Lee" gives
        // "Ann", "Ann" gives "Ann", and " Ann" gives an empty string.
        var split = name.Split(' ');
        return split.Length > 0 ? split[0] : string.Empty;
    }
}
