/*
 * Runs a whack-a-mole round. While activated, each swap lowers the active moles and raises either
 * one high mole or one low and one medium mole, picked at random while avoiding the previous pick
 * in each group. A swap happens every waitTime seconds or as soon as every raised mole has been
 * hit. Moles move linearly between positions fixed by Mole.Init, and StopFX lowers them all.
 */
using UnityEngine;
using System.Collections;

public class FXWhackAMole : MonoBehaviour
{
    [System.Serializable]
    public class Mole
    {
        public Transform obj;
        public Transform startingPos;

        private Vector3 localOrigin = Vector3.zero;
        private Vector3 localDest = Vector3.zero;

        public void Init(float moveHeight)
        {
            // The mole is snapped to its marker's world position first and the local rise target
            // is derived from there, so every enable puts moles back on their markers.
            obj.position = startingPos.position;
            localOrigin = obj.localPosition;
            localDest = localOrigin + Vector3.up * moveHeight;
        }

        public Vector3 GetStartPos()
        {
            return localOrigin;
        }

        public Vector3 GetDestPos()
        {
            return localDest;
        }
    }

    // inspector assigned
    public float moveHeight = 0.15f;
    public float moveTime = 0.5f;
    public float waitTime = 2f;
    /// <summary>
    /// A high mole is chosen when Random.value exceeds this value, so 0.8 gives about a 20% chance.
    /// A high swap is never followed by another high swap.
    /// </summary>
    public float highScoreChance = 0.5f;

    public Mole[] low = new Mole[0];
    public Mole[] medium = new Mole[0];
    public Mole[] high = new Mole[0];

    /// <summary>
    /// -1 means no previous pick, so the first draw in each group is never rerolled.
    /// </summary>
    private int lastLow = -1;
    private int lastMedium = -1;
    private int lastHigh = -1;

    private bool lastSwapWasHighScore = false;

    /// <summary>
    /// Holds the moles raised by the latest swap that have not yet been hit. OnNotify removes the
    /// ones that are hit.
    /// </summary>
    private BetterList<Mole> activeMoles = new BetterList<Mole>();
    private float nextSwapTime = 0f;
    bool activated = false;

    void Awake()
    {
        ResetPositions();
    }

    void OnEnable()
    {
        ResetPositions();
    }

    void ResetPositions()
    {
        StopAllCoroutines();

        for (int i = 0; i < low.Length; ++i)
        {
            low[i].Init(moveHeight);
        }

        for (int i = 0; i < medium.Length; ++i)
        {
            medium[i].Init(moveHeight);
        }

        for (int i = 0; i < high.Length; ++i)
        {
            high[i].Init(moveHeight);
        }

        activeMoles.Clear();
    }

    void Update()
    {
        if (activated)
        {
            // An empty list forces a swap at once, which starts the first round right after
            // StartFX and follows every full clear.
            if (Time.time >= nextSwapTime || activeMoles.size == 0)
            {
                // turn off all of the active moles
                for (int i = 0; i < activeMoles.size; ++i)
                {
                    StartCoroutine(MoveMole(activeMoles[i].obj, activeMoles[i].GetStartPos()));
                }
                activeMoles.Clear();

                if (!lastSwapWasHighScore && Random.value > highScoreChance)
                {
                    // turn on a high value mole 
                    int testIndex = Random.Range(0, high.Length);
                    // Rerolling only when there is more than one mole lets a single mole repeat
                    // instead of looping forever.
                    while (high.Length > 1 && testIndex == lastHigh)
                    {
                        testIndex = Random.Range(0, high.Length);
                    }
                    lastHigh = testIndex;
                    activeMoles.Add(high[testIndex]);
                    lastSwapWasHighScore = true;
                }
                else
                {
                    // turn on a random low and medium value mole 
                    int testIndex = Random.Range(0, low.Length);
                    while (low.Length > 1 && testIndex == lastLow)
                    {
                        testIndex = Random.Range(0, low.Length);
                    }
                    lastLow = testIndex;
                    activeMoles.Add(low[testIndex]);

                    testIndex = Random.Range(0, medium.Length);
                    while (medium.Length > 1 && testIndex == lastMedium)
                    {
                        testIndex = Random.Range(0, medium.Length);
                    }
                    lastMedium = testIndex;
                    activeMoles.Add(medium[testIndex]);

                    lastSwapWasHighScore = false;
                }

                // turn on the moles
                for (int i = 0; i < activeMoles.size; ++i)
                {
                    StartCoroutine(MoveMole(activeMoles[i].obj, activeMoles[i].GetDestPos()));
                }

                nextSwapTime = Time.time + waitTime;
            }
        }
    }

    void OnNotify(GameObject trigger)
    {
        // The trigger is expected to be a direct child of a mole's obj, so its parent is compared
        // against each active mole.
        Transform mole = trigger.transform.parent;

        // find the active mole we need to hide
        int foundIndex = -1;
        for (int i = 0; i < activeMoles.size; ++i)
        {
            if (activeMoles[i].obj == mole)
            {
                foundIndex = i;
                break;
            }
        }

        // Hits on moles that are not up, or that were already hit, are ignored.
        if (foundIndex < 0)
        {
            return;
        }

        StartCoroutine(MoveMole(activeMoles[foundIndex].obj, activeMoles[foundIndex].GetStartPos()));
        activeMoles.RemoveAt(foundIndex);

        // if there are no moles left, start the next swap
        if (activeMoles.size == 0)
        {
            // Zeroing the swap time lets the next Update start a new swap right away.
            nextSwapTime = 0f;
        }
    }

    IEnumerator MoveMole(Transform mole, Vector3 destPos)
    {
        // Starting from the current position lets a mole drop from wherever it is, even partway
        // through a rise.
        Vector3 startPos = mole.localPosition;

        float elapsedTime = 0f;
        while (elapsedTime < moveTime)
        {
            elapsedTime += Time.deltaTime;
            float t = elapsedTime / moveTime;
            // t passes 1 on the last frame, and Vector3.Lerp clamps it, so the mole ends exactly
            // on destPos.
            mole.localPosition = Vector3.Lerp(startPos, destPos, t);
            yield return 0;
        }
    }

    void StartFX()
    {
        activated = true;
    }

    void StopFX()
    {
        // Stopping first cancels any moves in progress, so the drops below are the only motions
        // left.
        StopAllCoroutines();

        activated = false;
        for (int i = 0; i < activeMoles.size; ++i)
        {
            StartCoroutine(MoveMole(activeMoles[i].obj, activeMoles[i].GetStartPos()));
        }
        activeMoles.Clear();
        // DropMoles also lowers any mole still above its start, such as one whose drop was just
        // cancelled.
        DropMoles(low);
        DropMoles(medium);
        DropMoles(high);
    }

    private void DropMoles(Mole[] moles)
    {
        for (int i = 0; i < moles.Length; ++i)
        {
            if (moles[i].obj.localPosition != moles[i].GetStartPos())
            {
                StartCoroutine(MoveMole(moles[i].obj, moles[i].GetStartPos()));
            }
        }
    }
}
