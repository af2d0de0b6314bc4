/*
 * Row view for one friend in a send-lives list. It exposes its toggle and sets the name text,
 * while Selected does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class SendLivesPopupSlide : MonoBehaviour
{
	public Toggle ToggleButton
	{
		get
		{
			return this._toggleButton;
		}
	}

	public void SetText(string newText)
	{
		this._nameText.text = newText;
	}

	public void Selected(bool selected)
	{
	}

	[SerializeField]
	private Toggle _toggleButton;

	[SerializeField]
	private Text _nameText;

	[SerializeField]
	private Image _avatarImage;
}
