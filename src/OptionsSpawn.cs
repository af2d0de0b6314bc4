/*
 * Drives the options ring. The animator's "Open" bool shows or hides it, and the static RingOpen
 * flag mirrors the last state that was applied. When the instance is marked in-game during a
 * GameState, opening the ring stops grid input and closing it resumes input. The sound and music
 * toggles start out showing the audio pool's mute flags, which SoundOff and MusicOff read and
 * write.
 */
using UnityEngine;
using UnityEngine.UI;
using UserInterface;
using UserInterface.System;

public class OptionsSpawn : MonoBehaviour {
    /// <summary>
    /// Static so other code can read it without a reference. OnDestroy resets it so a destroyed
    /// ring cannot leave it true.
    /// </summary>
    public static bool RingOpen { get; private set; }

    [SerializeField]
    private Animator _ringAnimation;

    [SerializeField]
    private Toggle _soundToggle;

    [SerializeField]
    private Toggle _musicToggle;

    [SerializeField]
    private bool _inGame;

    public void OpenRing(bool open = true)
    {
        _ringAnimation.SetBool("Open", open);

        if (_inGame && StateMachine.State.GetType() == typeof(GameState) && GridInput.Instance != null)
        {
            // Opening while input is already stopped returns before RingOpen is set. The animator
            // has already been told to open, but the input and the flag stay as they were.
            if (open && GridInput.Instance.inputStopped)
            {
                return;
            }

            GridInput.Instance.StopInput(open);
        }

        RingOpen = open;
    }

    public void ToggleRing()
    {
        // Reads the animator's own bool, not RingOpen, so the toggle follows what the animation
        // was last asked to do.
        bool open = !_ringAnimation.GetBool("Open");
        OpenRing(open);
    }

    public void BackToMainMenu()
    {
        StateMachine.LoadNewState(new SplashState());
    }

    void Start()
    {
        _soundToggle.isOn = SoundOff;
        _musicToggle.isOn = MusicOff;
    }

    public bool SoundOff
    {
        get
        {
            // Without an audio pool, reads report unmuted and writes are dropped. The same holds
            // for MusicOff.
            if (AudioPool.Instance == null)
            {
                return false;
            }

            return AudioPool.Instance.EffectsMuted;
        }

        set
        {
            if (AudioPool.Instance == null)
            {
                return;
            }

            AudioPool.Instance.EffectsMuted = value;
        }
    }

    public bool MusicOff
    {
        get
        {
            if (AudioPool.Instance == null)
            {
                return false;
            }

            return AudioPool.Instance.MusicMuted;
        }

        set
        {
            if (AudioPool.Instance == null)
            {
                return;
            }

            AudioPool.Instance.MusicMuted = value;
        }
    }

    private void OnDestroy()
    {
        RingOpen = false;
    }
}
