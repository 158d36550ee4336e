/*
 * Draws a gizmo sphere of explosionRadius at the object's position in gizmoColor, wireframe or
 * solid, for the Scene view.
 */
using UnityEngine;

public class GizmoDrawer : MonoBehaviour {

	public bool isWireFrame;
	public Color gizmoColor = Color.yellow;
	public float explosionRadius = 0.5f;

	void OnDrawGizmos() 
	{
		//debug explosion radius
		Gizmos.color = gizmoColor;
		if (isWireFrame)
		{
			Gizmos.DrawWireSphere(transform.position, explosionRadius);
		}
		else
		{
			Gizmos.DrawSphere(transform.position, explosionRadius);
		}
	}
}
