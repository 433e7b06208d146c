/*
 * Collects child invaders and holes once in Awake, including inactive ones. When an invader asks
 * for a check and none is still alive, it respawns all invaders, re-enables every hole's collider
 * and restarts the machine's ambient animation.
 */
using UnityEngine;

public class FXInvaderManager : MonoBehaviour
{
    // references
    private Machine machine;
    private Hole[] holes = new Hole[0];
    private FXInvader[] invaders = new FXInvader[0];

    private void Awake()
    {
        holes = transform.GetComponentsInChildren<Hole>(true);
        invaders = transform.GetComponentsInChildren<FXInvader>(true);
        machine = GetComponent<Machine>();
    }

    private void OnCheckGalaxyInvaders()
    {
        // An empty invaders array leaves reset true, so every check then resets.
        bool reset = true;
        for (int i = 0; i < invaders.Length; ++i)
        {
            if (invaders[i].IsStillAlive())
            {
                reset = false;
                break;
            }
        }

        if (reset)
        {
            for (int i = 0; i < invaders.Length; ++i)
            {
                invaders[i].Respawn();
            }

            for (int i = 0; i < holes.Length; ++i)
            {
                holes[i].ReenableCollider();
            }

            machine.RestartAmbientAnim();
        }
    }
}
