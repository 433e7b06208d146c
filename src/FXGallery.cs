/*
 * Lays out each object set evenly from its starting edge toward its ending edge. While animating,
 * it slides the objects along direction every frame and wraps any that leave the span back to the
 * starting edge. Objects outside the span are deactivated on reset and again when StopFX ends the
 * motion, while StartFX only sets the flag. The layout is rebuilt in both Awake and OnEnable.
 */
using UnityEngine;
using System;

public class FXGallery : MonoBehaviour
{
	[Serializable]
	public class ObjectSet
	{
		public Transform startingEdge	= null;
		public Transform endingEdge		= null;
		public GameObject[] objects		= new GameObject[0];
		/// <summary>
		/// Used as the spacing divisor: object j sits j/numVisible of the way along. With 3 and
		/// five objects the fractions are 0, 0.33, 0.67, 1 and 1.33, so only the last starts
		/// outside and inactive.
		/// </summary>
		public int numVisible			= 3;
		public Vector3 startingOffset	= Vector3.zero;
		public Vector3 startingRotation	= Vector3.zero;
		public Vector3 direction		= new Vector3( -1.0f, 0.0f, 0.0f );
	}

	private bool animate = false;
	public ObjectSet[] objectSets = new ObjectSet[0];
	
	void Awake()
	{
		ResetPositions();
	}
	
	void OnEnable()
	{
		ResetPositions();
	}
	
	bool OutOfBounds( float val, float start, float end )
	{
		if( val > start || val < end ) // outside
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// reversed is true when any component of start is greater than the same component of end.
	/// Update uses it to choose the sign of the wrap offset.
	/// </summary>
	bool InBounds( Vector3 pos, Vector3 start, Vector3 end, out bool reversed )
	{
		// figure whether edges are calculated (start,end) or (end,start)
		if( start.x > end.x || start.y > end.y || start.z > end.z )
		{
			reversed = true;
		}
		else
		{
			reversed = false;
		}
		
		return InBounds( pos, start, end );
	}
	bool InBounds( Vector3 pos, Vector3 start, Vector3 end )
	{
		// fudge it a little bit so things spawn on the edge if their center is less than 1% of their parent's
		// radius from the edge
		float thresh = (end - start).sqrMagnitude * 1.01f;
		
		if( (end-pos).sqrMagnitude > thresh || (start-pos).sqrMagnitude > thresh )
		{
			return false;
		}
		
		return true;
	}
	
	void ResetPositions()
	{
		for( int i = 0; i < objectSets.Length; i++ )
		{
			for( int j = 0; j < objectSets[i].objects.Length; j++ )
			{
				Vector3 from = objectSets[i].startingEdge.position + objectSets[i].startingOffset;
				Vector3 to = objectSets[i].endingEdge.position + objectSets[i].startingOffset;
	
				// Every object in a set starts from the same startingOffset and is spaced only by
				// its index fraction.
				Vector3 spot = from + (to - from) * (((float)j)/objectSets[i].numVisible);
				
				Transform t = objectSets[i].objects[j].transform;
				
				t.position = spot;
				t.rotation = Quaternion.Euler( objectSets[i].startingRotation );
				
				// The test uses the bare edges without startingOffset, so a large offset can make
				// objects fail the bounds check and start inactive.
				bool active = InBounds( t.position, objectSets[i].startingEdge.position, objectSets[i].endingEdge.position );
				
				GameUtils.SetActiveRecursively( objectSets[i].objects[j], active );
			}
		}
	}

	void Update()
	{
		if( animate )
		{
			for( int i = 0; i < objectSets.Length; i++ )
			{
				for( int j = 0; j < objectSets[i].objects.Length; j++ )
				{
					Transform t = objectSets[i].objects[j].transform;
					
					// direction is in units per second. The default (-1, 0, 0) moves one unit left
					// each second.
					t.position += objectSets[i].direction * Time.deltaTime;
					
					bool reversed = false;
					if( !InBounds( t.position, objectSets[i].startingEdge.position, objectSets[i].endingEdge.position, out reversed ) )
					{
						// diffV is the offset from the ending edge. With reversed edges it is
						// added unchanged at the start, so with start x 5, end x -5 and the object
						// at -5.1, it wraps to 4.9 and keeps its overshoot.
						Vector3 diffV = t.position - objectSets[i].endingEdge.position;
						if( !reversed ) // reversed edges
						{
							diffV = -diffV;
						}
						
						t.position = objectSets[i].startingEdge.position + diffV;
					}
				}
			}
		}
	}
	
	void StartFX()
	{
		animate = true;
	}
	void StopFX()
	{
		// Objects stay where the motion left them, and only their active state is refreshed with
		// the same bounds test.
		animate = false;
		
		for( int i = 0; i < objectSets.Length; i++ )
		{
			for( int j = 0; j < objectSets[i].objects.Length; j++ )
			{
				Transform t = objectSets[i].objects[j].transform;
				
				bool active = InBounds( t.position, objectSets[i].startingEdge.position, objectSets[i].endingEdge.position );
				GameUtils.SetActiveRecursively( objectSets[i].objects[j], active );
			}
		}
	}
}
