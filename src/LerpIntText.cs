using UnityEngine;
using UnityEngine.UI;

public class LerpIntText : LerpBehaviour 
{
    /// <summary>
    /// The text object to lerp through
    /// </summary>
    [SerializeField]
    private Text _displayText;

    /// <summary>
    /// Where the lerp is starting and what the last values was
    /// </summary>
    private int _from;
	/// <summary>
	/// Where the lerp is ending
	/// </summary>
	private int _to;

	/// <summary>
	/// Contains current value
	/// </summary>
	private int _current;

	/// <summary>
	/// Use the extra display
	/// </summary>
	private bool _displayExtra;
	/// <summary>
	/// The extra amount in number/{extraAmount}
	/// </summary>
	private int _extraAmount;

    public void LerpBetween(int from, int to)
    {
        _from = from;
        _to = to;
        LerpStart();
    }

	public void LerpTo(int to)
	{
		_from = _current;
		_to = to;
		LerpStart();
	}

	public void SetTo(int to)
	{
		LerpReset();
		_from = to;
		_to = to;
		SetDisplay(to);
	}

	/// <summary>
	/// Internally set the display, to be overwriten if needed
	/// </summary>
	/// <param name="newValue">New value.</param>
	protected virtual void SetDisplay(int newValue)
	{
		if (_displayText == null)
		{
			return;
		}

        _current = newValue;

		string output;
		if (!_displayExtra)
		{
			output = newValue.ToString();
		}
		else
		{
			output = string.Format("{0}/{1}", newValue, _extraAmount);
		}
		_displayText.text = output;
	}

    protected override void LerpReset()
    {
		base.LerpReset();

        SetDisplay(_to);
        _from = _to;
    }

    protected override void LerpUpdate(float progress)
    {
        base.LerpUpdate(progress);
		int newValue = (int)Mathf.Lerp(_from, _to, progress);
		if (_current != newValue)
		{
			AudioPool.Instance.PlaySound(AudioPool.Instance.Clips.totemCountUp);
		}
        SetDisplay(newValue);
    }

	/// <summary>
	/// Sets the extra field for displaying a total, use the entire /{amount} bit to hide
	/// </summary>
	/// <param name="show">Show the extra bit</param>
	/// <param name="amount">The extra /{amount}</param>
	public void SetExtra(bool show, int amount = 0)
	{
		_displayExtra = show;
		_extraAmount = amount;
	}
}
