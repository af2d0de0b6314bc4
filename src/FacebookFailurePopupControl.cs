/*
 * Control with no members of its own; all its behaviour comes from AnimatedPopupControl.
 */
using UnityEngine;
using UserInterface;

public class FacebookFailurePopupControl : AnimatedPopupControl
{
}
