/*
 * Grid pickup bound to a GridPickup for a duration at Init, then triggered or destroyed.
 */
using UnityEngine;

public interface IGridPickup {
	GridPickup Pickup { get; set; }
	void Init(GridPickup pickup, float duration);
	void TriggerPickup();
	void DestroyPickup();
}
