/// <summary>
/// Game-context analytics event sent as GameStart, adding the machine name.
/// </summary>
public class SBGameStartEvent : GameContextEvent 
{
    public string Machine = string.Empty;
  
    public override string GetEventName()
    {
        return "GameStart";
    }
}
