/*
 * Game-context analytics event sent as Forfeit, carrying the forfeit action.
 */
using System;

public class SBForfeitEvent : GameContextEvent
{
    public ForfeitAction Action = ForfeitAction.Unknown;

    public override string GetEventName()
    {
        return "Forfeit";
    }
}
