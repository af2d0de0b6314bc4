/*
 * Watch UI controller that forwards model and base changes to AnimalCycle and shows one pip per
 * model, with the current one highlighted. Init must run first; it sets up AnimalCycle and clones
 * the template pip until there is one pip per model.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UserInterface;
using UserInterface.System;

public class WatchControl : UiControl
{
	private int _index;
	private int _amount;
	public GameObject pip;
	private List<Image> _usedPips;
	public Sprite selectedPip;
	public Sprite unselectedPip;

	public void Init(List<WatchModelData> models, int startingIndex)
	{
		_index = startingIndex;
		_amount = models.Count;
		AnimalCycle.Instance.Init(models, _index);
		SpawnPips();
	}

	public void Close()
	{
         StateMachine.LoadNewState(new BestiaryState());
	}

	public void Cycle(int direction)
	{
		_index += direction;
		// Wraps both ways: with 4 models, -1 becomes 3 and 4 becomes 0.
		if (_index < 0)
		{
			_index = _usedPips.Count - 1;
		}
		_index %= _usedPips.Count;
		AnimalCycle.Instance.UpdateAnimal(_index);
		SelectCurrentPip();
	}

	public void ToggleBase()
	{
		AnimalCycle.Instance.ToggleBase();
	}

	private void SpawnPips()
	{
		_usedPips = new List<Image>();
		// The template pip counts as the first one, so cloning starts at 1.
		_usedPips.Add(pip.GetComponent<Image>());
		for (int i = 1; i < _amount; i++)
		{
			GameObject newPip = Instantiate(pip);
			newPip.transform.SetParent(pip.transform.parent, false);
			_usedPips.Add(newPip.GetComponent<Image>());
		}
		SelectCurrentPip();
	}

	private void SelectCurrentPip()
	{
		for (int i = 0; i < _usedPips.Count; i++)
		{
			_usedPips[i].sprite = unselectedPip;
		}
		_usedPips[_index].sprite = selectedPip;
	}
}
