/*
 * An animated popup control for the locked popup, with no behaviour beyond its base class.
 */
using UserInterface.System;

public class LockedPopupControl : AnimatedPopupControl
{
    
}
