using UnityEngine;
using UnityEngine.UI;
using UserInterface;

/// <summary>
/// This script is the rip off of the Fill bar that will
/// be used to track the player's score throughout the level
/// </summary>
public class GridFillBar : LerpImageFill
{
    private const float _PARTICLE_THRESHOLD = 0.02f;

    [SerializeField]
    private Image _imageTargetRoadblock;

    [SerializeField]
    private GameObject[] _showWhenStandard;

    [SerializeField]
    private GameObject[] _showWhenRoadblock;

    [SerializeField]
    private GameObject _fillBarParticles;

    [SerializeField]
    [Header("Star Data")]
    private RectTransform[] _starTransforms;

    [SerializeField]
    private Animator[] _starAnimators;

    [SerializeField]
    private ParticleSystem[] _starParticles;

    [SerializeField]
    private float _edgePosition;

    [SerializeField]
    private RectTransform _glowRect;

    [SerializeField]
    private Color _startColor;

    [SerializeField]
    private Color _endColor;

    /// <summary>
    /// The normalized target star values.
    /// </summary>
    private float[] _normStars;

    /// <summary>
    /// Has the roadblock look not been set yet?
    /// </summary>
    private bool _firstSet = true;

    /// <summary>
    /// Roadblock indicator.
    /// </summary>
    private bool _isRoadblock;

    /// <summary>
    /// Was the star effect active?
    /// </summary>
    private bool[] _starParticlesShowing;

    /// <summary>
    ///     Establishes star positions on the bar.
    /// </summary>
    /// <param name="oneStar">The value between 1 and 0 where one star needs to be earned. </param>
    /// <param name="twoStar">The value between 1 and 0 where two stars needs to be earned. </param>
    /// <param name="threeStar">The value between 1 and 0 where three stars needs to be earned. </param>
    public void SetStarLocations (float oneStar, float twoStar, float threeStar)
    {
        SetStarLocations (new[] {oneStar, twoStar, threeStar});
    }

    /// <summary>
    ///     Establishes star positions on the bar.
    /// </summary>
    /// <param name="starLocations">The values between 1 and 0 where one star needs to be earned. </param>
    public void SetStarLocations (float[] starLocations)
    {
        int amount = Mathf.Min (starLocations.Length, _starTransforms.Length);

        _normStars = new float[amount];

        for (int i = 0; i < amount; i++)
        {
            float value = Mathf.Clamp01 (starLocations[i]);
            float normValue = _fillCurve.Evaluate (value);
            _normStars[i] = normValue;

            float localLocation = -_edgePosition + (normValue*(_edgePosition*2f));
            _starTransforms[i].anchoredPosition = new Vector2 (localLocation, _starTransforms[i].anchoredPosition.y);
        }
    }

    /// <summary>
    ///     Used to disable the stars to reset their animation.
    /// </summary>
    public void DisableStars()
    {
        for (int i = 0; i < _starTransforms.Length; i++)
        {
            _starTransforms[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    ///     Sets the target amount to be animated.
    /// </summary>
    /// <param name="newTarget">The normalized value from 1f to 0f.</param>
    public override float SetTarget (float newTarget)
    {
        float value = base.SetTarget (newTarget);

        if (_starAnimators == null || _normStars == null)
        {
            return value;
        }

        // Show the stars that the value is reaching.
        for (int i = 0; i < _starAnimators.Length && i < _normStars.Length; i++)
        {
            if (_starAnimators[i].gameObject.activeInHierarchy)
            {
                _starAnimators[i].SetBool ("Show", _normStars[i] <= value);
            }
            PlayStarParticle (i, _normStars[i] <= value);
        }

        return value;
    }

    /// <summary>
    ///     Plays a particle effect when we've reached a star.
    /// </summary>
    /// <param name="index">The star index.</param>
    /// <param name="show">Show the particle effect?</param>
    private void PlayStarParticle (int index, bool show)
    {
        // Create the data.
        if (_starParticlesShowing == null)
        {
            _starParticlesShowing = new bool[_starParticles.Length];
        }

        // Check if we need to update.
        if (index >= _starParticlesShowing.Length || _starParticlesShowing[index] == show)
        {
            return;
        }

        // Update the star effect if it is active.
        if (index < _starParticles.Length && _starParticles[index].gameObject.activeInHierarchy)
        {
            _starParticles[index].Clear (true);
            _starParticles[index].Simulate (0f, true, true);

            if (show)
            {
                _starParticles[index].Play (true);
            }
            else
            {
                _starParticles[index].Stop (true);
            }

            _starParticlesShowing[index] = show;
        }
    }

    /// <summary>
    ///     Anims the fill bar's scale with interpolation.  This way it doesn't pop when a lot of score
    ///     is gained at once.
    /// </summary>
    /// <param name="progress">The normalized time t ranging from start (0) to end (1).</param>
    protected override void LerpUpdate (float progress)
    {
        // Location.
        base.LerpUpdate (progress);

        _imageTargetRoadblock.fillAmount = 1f - PreviousValue;
        ImageTarget.color = Color.Lerp (_startColor, _endColor, ImageTarget.fillAmount);

        if (_fillBarParticles != null)
        {
            _fillBarParticles.SetActive (ImageTarget.fillAmount > _PARTICLE_THRESHOLD);
        }

        if (_glowRect == null)
        {
            return;
        }

        _glowRect.anchorMax = new Vector2 (ImageTarget.fillAmount, _glowRect.anchorMax.y);
    }

    /// <summary>
    ///     Toggles the looks of the fill bar versus the roadblock bar.
    /// </summary>
    /// <param name="isRoadblock">Is this meant to be the roadblock look?</param>
    public void SetRoadblock (bool isRoadblock)
    {
        if (_isRoadblock == isRoadblock && !_firstSet)
        {
            return;
        }

        _firstSet = false;

        _isRoadblock = isRoadblock;

        for (int i = 0; i < _showWhenStandard.Length; i++)
        {
            GameObject gameObject = _showWhenStandard[i];
            gameObject.SetActive (!_isRoadblock);
        }

        for (int i = 0; i < _showWhenRoadblock.Length; i++)
        {
            GameObject gameObject = _showWhenRoadblock[i];
            gameObject.SetActive (_isRoadblock);
        }
    }
}
