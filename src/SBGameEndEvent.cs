/*
 * Game-context analytics event for game end; its copy constructor hands the source to
 * Serialization.ShallowCopy to fill a new instance.
 */
using Cymetec.GDK;

public class SBGameEndEvent : GameContextEvent
{
    public string WinningPlayer = "?";
    public int NumPowerUpsHeldPostRound = 0;
    public string Machine = "?";

    public SBGameEndEvent()
        : base()
    {

    }

    public SBGameEndEvent(SBGameEndEvent e)
    {
        Serialization.ShallowCopy(e, this);
    }

    public override string GetEventName()
    {
        return "GameEnd";
    }
}
