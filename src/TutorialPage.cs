using UnityEngine;

/// <summary>
/// One page of the tutorial panel: the widgets and colliders under the page's object and the hint
/// under its "Hint" child, if it has one.
/// </summary>
[System.Serializable]
public class TutorialPage
{
	public UIWidget[] widgets = new UIWidget[0];
	public Collider[] colliders = new Collider[0];
	public UITutorialHint hint;
}
