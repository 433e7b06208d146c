/*
 * Analytics event for a finished tutorial step, without the game context fields.
 */
using Cymetec.GDK;

public class SBTutorialStepEvent : AnalyticsEvent
{
    public int Step = 0;
    public int StepDuration = 0;
    public string Notes = string.Empty;

    public override string GetEventName()
    {
        return "TutorialStepComplete";
    }
}
