/*
 * Shows the message count in a text label and sets a Wobble animator flag while the count is above
 * zero, refreshing whenever the polling singleton reports an update. Awake publishes this instance
 * through a static field.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageIconListener : MonoBehaviour
{
    public static MessageIconListener Instance;

    [SerializeField]
    private Text _indicator;

    [SerializeField]
    private Animator _wobbleAnimator;
    
	private void Awake()
	{
		Instance = this;
	}

    private void Start()
    {
        _indicator.text = SocialConduit.MessageCount.ToString();
        PollMessages.Instance.OnMessagesUpdated += UpdateIndicator;
        UpdateIndicator(SocialConduit.MessageCount);
    }

    private void OnDestroy()
    {
        if (PollMessages.Instance != null)
            PollMessages.Instance.OnMessagesUpdated -= UpdateIndicator;
    }

    public void UpdateIndicator(int count)
    {
        _indicator.text = count.ToString();

	    // The animator is optional; without it, only the text changes.
	    if (_wobbleAnimator != null)
	    {
		    _wobbleAnimator.SetBool("Wobble", count > 0);
	    }
    }
}
