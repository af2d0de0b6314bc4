/*
 * Animates a "-1 life" message. Start caches the start position and the offset end, hides the
 * group and sets the localized text. StartLerp then drives LerpUpdate, which moves the label along
 * that path.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class LifeLossFall : LerpBehaviour
{
    public float WaitTime
    {
        get
        {
            return _popupWaitTime;
        }
    }

    private Vector3 _startPosition;
    private Vector3 _endPosition;
    [SerializeField]
    private Vector3 _lerpDistance;

    [SerializeField]
    private RectTransform _targetTransform;

    [SerializeField]
    private CanvasGroup _targetGroup;

    [SerializeField]
    private AnimationCurve _alphaCurve;

    [SerializeField]
    private Text _lifeText;

    [SerializeField]
    private float _popupWaitTime = 0.5f;

    private void Start()
    {
        SetLerpTime(1f);
        // This overrides the serialized value, so WaitTime reads 1 after Start whatever the
        // inspector holds.
        _popupWaitTime = 1f;
        _startPosition = _targetTransform.localPosition;
        _endPosition = _startPosition + _lerpDistance;

        _targetGroup.alpha = 0f;
        _targetGroup.blocksRaycasts = false;
        _targetGroup.interactable = false;

        _lifeText.text = string.Format("-1 {0}", ScriptLocalization.Get("FAILED_Life"));
    }

    protected override void LerpUpdate(float progress)
    {
        _targetTransform.localPosition = Vector3.Lerp(_startPosition, _endPosition, progress);

        // Example: a curve value of 0.25 gives alpha 0.75, so a curve rising from 0 to 1 fades the
        // label out.
        _targetGroup.alpha = 1f - _alphaCurve.Evaluate(progress);
    }

    public void StartLerp()
    {
        LerpStart(0f);
    }
}
