/*
 * Answers the OnCheckCarnivalBottles message by checking whether every child FXBottle has been
 * hit. Only when all are hit does it respawn every bottle, re-enable each child Hole's collider
 * and restart the Machine's ambient animation.
 */
using UnityEngine;

public class FXBottleManager : MonoBehaviour
{
	private Machine machine;
	private Hole[] holes = new Hole[0];
	private FXBottle[] bottles = new FXBottle[0];
	
	void Awake()
	{
		holes = transform.GetComponentsInChildren<Hole>(true);
		bottles = transform.GetComponentsInChildren<FXBottle>(true);
		machine = GetComponent<Machine>();
	}
	
	private void OnCheckCarnivalBottles()
	{
		bool allBottlesHit = true;
		for( int i = 0; i < bottles.Length; i++ )
		{
			// One bottle still showing is enough to leave the set unfinished, so the loop stops
			// there.
			if( bottles[i].IsStillAlive() )
			{
				allBottlesHit = false;
				break;
			}
		}
		
		if( allBottlesHit )
		{
			for( int i = 0; i < bottles.Length; i++ )
			{
				bottles[i].Respawn();
			}
			
			for( int i = 0; i < holes.Length; i++ )
			{
				holes[i].ReenableCollider();
			}
			
			machine.RestartAmbientAnim();
		}
	}
}
