/*
 * Shows how to drive ElementTiler. Start passes the length of a fixed Person array and UpdatePanel
 * as the ContentUpdater, collects each returned panel's DemoTilablePanel and fills panels 0 to n-1
 * with rows 0 to n-1. After that the tiler calls UpdatePanel each time it recycles a panel, so the
 * data stays in the array and each panel holds only what it shows.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExampleContentTiler : MonoBehaviour {

	public ElementTiler tiler;

	// Let the contents data be handled separately as an array 
	// with each panel containing a reference to a particular index,
	// rather than each panel containing its own data.
	private Person[] names = new Person[] {
		new Person("a"),
		new Person("b"),
		new Person("c"),
		new Person("d"),
		new Person("e"),
		new Person("f"),
		new Person("g"),
		new Person("h"),
		new Person("i"),
		new Person("j"),
		new Person("k"),
		new Person("l"),
		new Person("m"),
		new Person("n"),
		new Person("o"),
		new Person("p"),
		new Person("q"),
		new Person("r"),
		new Person("s"),
		new Person("t"),
		new Person("u"),
		new Person("v"),
		new Person("w"),
		new Person("x"),
		new Person("y"),
		new Person("z"),
		new Person("1"),
		new Person("2"),
		new Person("3"),
		new Person("4"),
		new Person("5"),
		new Person("6"),
		new Person("7"),
		new Person("8"),
		new Person("9"),
		new Person("10")
	};

	private DemoTilablePanel[] panels;

	void Start() {
		// Set up tiler
		// Function in tiler that has the element tiler panels
		GameObject[] panelObjects = tiler.SetUp(names.Length, UpdatePanel);
		// Determine what components from the panels we need to supply content
		panels = GetPanelBehaviours(panelObjects);
		// Set each panel to a default value
		for (int i = 0; i < panels.Length; ++i) {
			// SetUp only creates the panels and the tiler calls the updater only when tiling, so
			// the first fill happens here.
			UpdatePanel(i, i);
		}
	}

	/// <summary>
	/// Keeps the order of the panel objects, so an index here matches the panel index the
	/// ContentUpdater receives; a panel without the component leaves a null entry.
	/// </summary>
	private DemoTilablePanel[] GetPanelBehaviours(GameObject[] panels) {
		DemoTilablePanel[] behaviours = new DemoTilablePanel[panels.Length];
		for (int i = 0; i < panels.Length; ++i) {
			behaviours[i] = panels[i].GetComponent<DemoTilablePanel>();
		}
		return behaviours;
	}

	public void UpdatePanel(int panel, int content) {
		// The content index stays below names.Length because that length was given to the tiler as
		// its row count.
		panels[panel].SetUp(names[content]);
	}

}

/// <summary>
/// Builds both names by repeating one string; "a" gives seven copies joined by hyphens and six
/// joined by carets.
/// </summary>
public class Person {
	public string firstName;
	public string lastName;
	public Person(string name) {
		firstName = string.Format("{0}-{0}-{0}-{0}-{0}-{0}-{0}", name);
		lastName = string.Format("{0}^{0}^{0}^{0}^{0}^{0}", name);
	}
}
