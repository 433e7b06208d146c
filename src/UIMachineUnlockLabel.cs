/*
 * Shows the selected machine's unlock text in the label, writing it only when the text changes and
 * leaving it untouched when nothing is selected.
 */
using UnityEngine;

public class UIMachineUnlockLabel : UIDataLabel
{
    private string lastText = string.Empty;

    protected override void Refresh()
    {
        if (UIMachineSelectPanel.selected != null)
        {
            string text = UIMachineSelectPanel.selected.GetUnlockText();

            if (text != lastText)
            {
                label.text = text;
                lastText = text;
            }
        }
    }
}
