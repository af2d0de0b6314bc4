/*
 * Coordinates the bestiary screen: book tabs choose a category, entry tabs choose an entry, and
 * the page flipper shows it. Arrows step through entries and spill over into the neighbouring
 * category at either end. In portrait, each step first toggles between the left and right page
 * through the animator's "Right" bool before changing entry. Init must run after
 * SetNotificationData so the star counts reach both tab groups; it also subscribes to resolution
 * changes, which OnDestroy removes.
 */
using UnityEngine;

namespace UserInterface.System
{
    public class BestiaryControl : UiControl
    {
        private const string _ORIENTATION_BOOL = "Portrait";
        private const string _RIGHT_BOOL = "Right";

        [SerializeField]
        private GameObject[] _arrows;

        [SerializeField]
        private BestiaryTabGroup _tabGroup;
        [SerializeField]
        private BestiaryBookTabGroup _bookTabGroup;

        [SerializeField]
        private BestiaryPageFlipper _page;

        [SerializeField]
        private Animator _orientationAnimator;

        private bool _currentIsRight = false;
        private bool _isPortrait;

        private int _currentBookTab;
        private int _currentTab;
        private int _maximumBookTab;
        private int _maximumTab;

        private int _seen;
        private int _got;

        private bool _forward = true;

        public void Init()
        {
            // The maximums are the last category and that category's last entry. UpdateArrows uses
            // them to hide the right arrow at the very end.
            _maximumBookTab = BestiaryData.GetCategoryCount() - 1;
            _maximumTab = BestiaryData.GetEntryCount(_maximumBookTab) - 1;

            ResolutionChange(ResolutionDetector.Instance.CurrentResolution, ResolutionDetector.IsPortrait());
            ResolutionDetector.ResolutionChanged += ResolutionChange;

            // Opens category 0 at its first entry.
            SelectBookTab(0, false);
            // SetupNotifications takes got before seen, the reverse of SetNotificationData's
            // order.
            SetupNotifications(_got, _seen);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            ResolutionDetector.ResolutionChanged -= ResolutionChange;
        }

        private void ResolutionChange(IntVector2 newRes, bool isPortrait)
        {
            _isPortrait = isPortrait;

            if (_orientationAnimator == null)
                return;

            _orientationAnimator.SetBool(_ORIENTATION_BOOL, isPortrait);
            // In portrait this returns to the left page; in landscape SetPageRight changes
            // nothing.
            SetPageRight(false);

            UpdateArrows();
        }

        public void SetNotificationData(int seen, int got)
        {
            Debug.Log("Setting Bestiary Notification Data - Stars Seen: " + seen + " - Stars Owned: " + got);
            _seen = seen;
            _got = got;
        }

        public void BackToMenu()
        {
            StateMachine.LoadNewState(new MapState(false));
        }

        public void NextPage()
        {
            // In portrait, the first step forward moves from the left page to the right page. The
            // entry advances only from the right page.
            if (_isPortrait && !_currentIsRight)
                SetPageRight(true);
            else
                IncrementPage(1);
        }

        public void PreviousPage()
        {
            if (_isPortrait && _currentIsRight)
                SetPageRight(false);
            else
                IncrementPage(-1);
        }

        private void SetPageRight(bool isRight)
        {
            if (!_isPortrait)
                return;

            _currentIsRight = isRight;

            _orientationAnimator.SetBool(_RIGHT_BOOL, isRight);

            UpdateArrows();
        }

        /// <summary>
        /// In portrait, moving back lands on the right page and moving forward on the left, so the
        /// new entry is read in order.
        /// </summary>
        private void IncrementPage(int amount)
        {
            int overflow = _tabGroup.IncreaseTab(amount);

            if (_isPortrait)
                SetPageRight(amount < 0);

            // When the entry move overflows, the category changes by one in that direction
            // instead. BestiaryBookTabGroup then calls SelectBookTab, with inverseSelection set
            // when moving back so the previous category opens at its last entry.
            if (overflow == 0)
                return;

            if (overflow < 0)
                _bookTabGroup.IncreaseTab(-1);
            else
                _bookTabGroup.IncreaseTab(1);
        }

        public void SelectBookTab(int index, bool inverseSelection = false)
        {
            SetPageRight(inverseSelection);
            // _forward is true when the new index is not higher than the current one, e.g.
            // category 2 to 1, and it is passed to the page flipper as the turn direction.
            _forward = _currentBookTab >= index;
            _currentBookTab = index;
            // Matches the tab that BestiaryTabGroup.SpawnCategory selects, so the displayed entry
            // and the highlighted tab agree.
            _currentTab = inverseSelection ? BestiaryData.GetEntryCount(index) - 1 : 0;

            _tabGroup.SpawnCategory(index, inverseSelection);
            UpdateDisplay();
        }

        public void SelectTab(int index)
        {
            SetPageRight(false);
            _forward = _currentTab >= index;
            _currentTab = index;
            UpdateDisplay();
        }

        private void UpdateDisplay()
        {
            var entry = BestiaryData.GetEntry(_currentBookTab, _currentTab);
            _page.Display(entry, _forward);
            UpdateArrows();
        }

        private void UpdateArrows()
        {
            // The left arrow hides only at category 0, entry 0 and, in portrait, on the left page.
            // The right arrow hides in the mirror case: last category, its last entry and, in
            // portrait, the right page.
            bool showLeft = _currentBookTab != 0 || _currentTab != 0 || (_isPortrait && _currentIsRight);
            // _arrows needs at least two objects: index 0 is the left arrow and index 1 the right.
            _arrows[0].SetActive(showLeft);

            bool showRight = _currentBookTab != _maximumBookTab || _currentTab != _maximumTab || (_isPortrait && !_currentIsRight);
            _arrows[1].SetActive(showRight);
        }

        private void SetupNotifications(int got, int seen)
        {
            _tabGroup.SetNotifications(got, seen);
            _bookTabGroup.SetNotifications(got, seen);
        }
    }
}
