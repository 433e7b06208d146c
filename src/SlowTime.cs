using UnityEngine;

public class SlowTime : PowerUp
{
    /// <summary>
    /// called before ball is thrown, but after launch button is triggered
    /// the main difference between this method and OnActivated is that this is called before the game does any zooming or sounds for throw
    /// </summary>
    public override void PreThrow(Ball ball = null)
    {
        // Only zooms and plays the throw sound at half volume. Nothing else runs before the throw.
        GameManager.Instance.ZoomCameraForThrow();
        GameManager.Instance.PlaySound(throwSound, 0.5f);
    }
}
