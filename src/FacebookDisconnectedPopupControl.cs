/*
 * Control with no behaviour beyond what AnimatedPopupControl provides.
 */
using I2.Loc;
using UnityEngine;
using UserInterface;

public class FacebookDisconnectedPopupControl : AnimatedPopupControl
{
}
