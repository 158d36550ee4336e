using UnityEngine;

/// <summary>
/// container that contains special ids that are important to the client
/// to handle special features for those ids.
/// </summary>
public class SpecialIDsTable : MonoBehaviour {
    // special agent ids
    public int GruntTypeID;
    /// <summary>
    /// These are set in the Unity inspector, not in code.
    /// </summary>
    public int PistoleraTypeID;
    public int PriestessTypeID;
    public int HeroTypeID;
    public int ZombieChickenTypeID;
    public int WhaleTypeID;
    public int CannonTypeID;
    public int WorkerTemplateID;

    private static SpecialIDsTable activeInstance = null;
    public static SpecialIDsTable ActiveInstance {
		get { return activeInstance; }
	}
	
	/// <summary>
	/// The last instance to wake becomes the static one. Before any Awake has run, ActiveInstance
	/// is null.
	/// </summary>
	private void Awake() {
		activeInstance = this;
	}
}
