/*
 * Game-context analytics event for the extra-balls prompt, adding price, ball count, prompt action
 * and display chance.
 */
using UnityEngine;

public class SBExtraBallsPromptEvent : GameContextEvent
{
    public float Price = 0.0f;
    public int NumExtraBalls = 0;
    public PromptAction PromptAction = PromptAction.Unknown;
    public float DisplayChance = 1.0f;

    public override string GetEventName()
    {
        return "ExtraBallsPromptEvent";
    }
}
