/*
 * Declares an empty Unity component class with no members of its own.
 */
using UnityEngine;

namespace Cymetec.GDK {
	public class GameController : MonoBehaviour {
	}
}
