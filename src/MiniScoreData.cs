/*
 * One score row: name, score, position, social user, optional sprite and string-action overrides,
 * and a message type.
 */
using System;
using SocialModule;
using UnityEngine;

public struct MiniScoreData {
    public string name;
    public float score;
    public int position;
    public ISocialUser person;
    public Sprite spriteOverride;
    public Action<string> actionOverride;
    public string messageType;
}
