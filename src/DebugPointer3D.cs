#define ACTIVE_DEBUG

using UnityEngine;

public class DebugPointer3D : MonoBehaviour {

   // Distance at which the ray has no more intersections with the terrain
   public float RayLength = 512;

   // Collider for terrain
   private Collider terrainCollider;

   // Some variables for better performance
   private RaycastHit hitInfo = new RaycastHit();

   // Called once after initial scene setup
   private void Start() {
      // Get a reference to the terrain
      Terrain terrain = GameObject.FindObjectOfType<Terrain>() as Terrain;
      if (!terrain) {
         Debug.LogError("There is no terrain in the scene! Initialization failed.");
         return;
      }
      terrainCollider = terrain.collider;
   }
	
   // Called every frame
   private void Update() {
      // Get ray from screen position
      Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
      // Test for terrain intersection
      bool intersects = terrainCollider.Raycast(ray, out hitInfo, RayLength);
      // Update position according to intersection  
      if (intersects) {
         transform.position = hitInfo.point;
      }
   }
}
