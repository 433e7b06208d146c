/// <summary>
/// Game-context analytics event for a powerup purchase, recording price, quantity, machine,
/// purchase action and flow, and powerup name.
/// </summary>
public class SBPowerupPurchaseEvent : GameContextEvent
{
    public float Price = 0.0f;
    public int NumPowerups = 0;
    public string MachineName = "?";
    public PurchaseAction PurchaseAction = PurchaseAction.Unknown;
    public PurchaseFlow PurchaseFlow = PurchaseFlow.Unknown;
    public string PowerupName = "?";

    public override string GetEventName()
    {
        return "PowerupPurchase";
    }
}
