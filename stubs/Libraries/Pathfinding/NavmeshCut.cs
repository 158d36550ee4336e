// Stands in for the A* Pathfinding Project's NavmeshCut (cuts a hole in the navmesh); headless there is no
// navmesh, so it holds its settings only.
using UnityEngine;

namespace Pathfinding
{
	/// <summary>
	/// A rectangle cut out of the navmesh around a building.
	/// </summary>
	public class NavmeshCut : MonoBehaviour
	{
		/// <summary>The size of the cut rectangle.</summary>
		public Vector2 rectangleSize;

		/// <summary>The cut's dual mode, which walls switch on.</summary>
		public bool isDual;
	}
}
