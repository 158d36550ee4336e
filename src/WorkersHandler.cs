/*
 * Rebuilds the worker objects under a building's worker slots. It destroys every child of each
 * slot, then, unless the building is under construction, spawns one worker per staffed slot and
 * gives each the template's resource type.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorkersHandler : MonoBehaviour {

   public GameObject[] WorkerSlots;
   private BuildingState buildingState;

   public void SetUpWorkers() {
      ClearWorkers();

      // The state is read from the Building component once and then cached.
      if (buildingState == null) {
         buildingState = GetComponent<Building>().State;
      }

      if (WorkerSlots.Length > 0 && buildingState.Status != BuildingStatus.CONSTRUCTION) {
         // Workers beyond the slot count are not spawned: with 5 workers and 3 slots, 3 appear.
         for (int i = 0; i < Mathf.Min(buildingState.Workers, WorkerSlots.Length); i++) {
            GameObject worker = (GameObject)Instantiate(PrefabLibrary.ActiveInstance.WorkerPrefab, WorkerSlots[i].transform.position, Quaternion.identity);
            worker.transform.parent = WorkerSlots[i].transform;
            worker.GetComponent<WorkerMover>().RecourceIType = buildingState.Template.ResourceType;
         }
      }
   }

   public void ClearWorkers() {
      foreach (GameObject slot in WorkerSlots) {
         //we are not allowed to change the list inside a foreach loop so we copy it
         List<GameObject> _childs = new List<GameObject>();
         foreach (Transform child in slot.transform) {
            _childs.Add(child.gameObject);
         }
         foreach (GameObject child in _childs) {
            Destroy(child);
         }
      }
   }
}
