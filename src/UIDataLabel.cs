using UnityEngine;

/// <summary>
/// Base for labels that show a piece of game data. Refresh writes the text: it runs when the label
/// is enabled, every frame while it is, and when a panel broadcasts "Refresh". Subclasses only
/// write the label when their text changes.
/// </summary>
public class UIDataLabel : MonoBehaviour
{
	protected UILabel label;

	private void Awake()
	{
		label = GetComponent<UILabel>();
	}

	private void OnEnable()
	{
		Refresh();
	}

	/// <summary>
	/// Nothing tells a label that the selected machine or the ticket balance has changed, so it
	/// polls.
	/// </summary>
	private void Update()
	{
		Refresh();
	}

	/// <summary>
	/// Takes no argument; BroadcastMessage("Refresh", true) still reaches it.
	/// </summary>
	protected virtual void Refresh()
	{
	}
}
