/*
 * Selectable item: a settable Selected flag plus an Apply method.
 */
using UnityEngine;

public interface IMultiSelectable {
	bool Selected { get; set; }
	void Apply ();
}
