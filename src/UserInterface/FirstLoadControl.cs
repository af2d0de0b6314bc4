/*
 * Holds the first-load screen for at least _MAX_TICKER (1.5) seconds and until EndLoader marks
 * loading done. It then runs the version check and, unless that returns true, loads SplashState.
 * The download bar is driven by IsDownloading and DownloadProgress, which report false and 0, so
 * the container stays hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using UserInterface.System;

namespace UserInterface
{
    /// <summary>
    /// First load control class.
    /// </summary>
    public class FirstLoadControl : UiControl
    {
        private const float _MAX_TICKER = 1.5f;
        private float _ticker;
        private bool _ticking;
        private bool _loaded;

        [SerializeField]
        private RectTransform _downloadBar;

        [SerializeField]
        private GameObject _downloadContainer;

        public void BeginLoader()
        {
            // BeginLoader must be called before Update does anything beyond the download bar.
            _ticker = 0;
            _ticking = true;
        }

        public void EndLoader()
        {
            _loaded = true;
        }

        private void Update()
        {
            UpdateDownload();

            if (!_ticking)
                return;

            // Both conditions are needed. If loading finishes at 0.4 s, the switch waits until the
            // ticker passes 1.5 s; if the ticker passes first, each frame returns here until
            // EndLoader runs.
            if (_ticker > _MAX_TICKER)
            {
                if (!_loaded)
                    return;
                   
                _ticking = false;
                        
                // On a true result no new state is loaded. _ticking is already false, so this
                // branch runs only once.
                if (OldVersionPopup.VersionCheck())
                    return;

                StateMachine.LoadNewState(new SplashState());
            }
            else
                _ticker += UnityEngine.Time.deltaTime;
        }

        private bool IsDownloading { get { return false; } }
        private float DownloadProgress { get { return 0; } }

        private void SetDownloadBarFill(float newValue)
        {
            if (_downloadBar == null)
                return;

            newValue = Mathf.Clamp01(newValue);
            // Stretches the bar through its right anchor, so a progress of 0.25 spans a quarter of
            // the parent's width.
            _downloadBar.anchorMax = new Vector2(newValue, 1);
        }

        private void UpdateDownload()
        {
            bool isActive = IsDownloading;

            // SetActive is called only when the state actually differs.
            if (_downloadContainer.activeSelf != isActive)
                _downloadContainer.SetActive(isActive);

            if (!isActive)
                return;

            SetDownloadBarFill(DownloadProgress);
        }
    }
}
