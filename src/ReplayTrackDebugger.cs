/*
 * Empty scene component with no behavior of its own.
 */
using UnityEngine;

public class ReplayTrackDebugger : MonoBehaviour {
}
