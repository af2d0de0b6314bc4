/*
 * Plays a chest's open animation when it is tapped and runs a callback once. Taps are ignored
 * while a popup is active, while world input is blocked or once the chest is open.
 */
using System;
using System.Collections;
using ParseModule;
using UnityEngine;
using UserInterface;

public class TreasureChest : MonoBehaviour
{
    private bool open;
    public Animation anim;
    private Action _onOpen;

    private IEnumerator OnMouseDown()
    {

        yield return new WaitForEndOfFrame();

        if (UserInterface.System.PopupMachine.IsPopupActive || UICollisionNet.BlockWorldInput || open)
        {
            yield break;
        }
        Open();
    }

    public void SetOnOpen(Action onOpen)
    {
        _onOpen = onOpen;
    }

    private void Open()
    {
        anim.Play("Open");
        open = true;
        if(_onOpen != null)
            _onOpen();
    }

    public void SetOpen()
    {
        open = true;
        // Jumps the Open clip to its last frame, so the chest shows as open without running the
        // callback.
        anim["Open"].time = anim["Open"].length;
        anim.Play();
    }
}
