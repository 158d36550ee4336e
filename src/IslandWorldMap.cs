/*
 * Holds one world-map island's owner, resource and cooldown fields, and switches its indicator
 * child objects between unexplored, occupied and own-resource looks. SetOpponent records a new
 * owner. For islands the player does not own, it shows a name-and-level marker instantiated as a
 * separate object under the island's parent. That marker is destroyed whenever it is replaced, the
 * island is reset or the island is disabled. SetSelected shows the selection marker with a pop
 * tween and opens the context building panel for this island.
 */
using UnityEngine;

using Holoville.HOTween;

public class IslandWorldMap : MonoBehaviour
{
	public GameObject typeResJewels;
	public GameObject typeResChicken;
	public GameObject typeResGold;
	public GameObject typeOutOfRange;
	public GameObject typeOccupied;
	public GameObject fxPosition;
	
	public tk2dSprite selectionMarker;
	
	public int ResourceAmount;
	
	public int ResourceCollectionCooldown;
	
	public bool OutOfRange = false;

	private static readonly Vector3 popStartScale = new Vector3(0.5f, 0.5f, 0.5f);
	/// <summary>
	/// Shared by all islands; each Awake overwrites it with its own marker's scale.
	/// </summary>
	private static Vector3 popEndScale = new Vector3();
	
	private IslandTemplate template;
	
	private IslandOwnerMarker ownerMarker = null;
	
	/// <summary>
	/// -1 means no owner; Show and the explore input treat any negative value as unoccupied.
	/// </summary>
	private int ownerID = -1;
	private int ownerExperience = -1;
	private int ownerSkulls = -1;
	private string ownerName = string.Empty;
	private int snapshotID = -1;
	
	public string OwnerName
	{
		get { return ownerName; }
	}
	
	public int OwnerID
	{
		get { return ownerID; }
	}
	
	public int OwnerExperience
	{
		get { return ownerExperience; }
	}
	
	public int OwnerSkulls
	{
		get { return ownerSkulls; }
	}
	
	public int SnapshotID
	{
		get { return snapshotID; }
	}

	public IslandTemplate Template
	{
		get { return template; }
	}

	public void Initialize(IslandTemplate islandTemplate)
	{
		template = islandTemplate;
		
		SetSelected(false);
		
		CreateOwnerMarker();
		
		ownerID = -1;
		
		SetUnexplored();
	}
	
	public void SetUnexplored()
	{
		DestroyOwnerMarker();
		
		typeResJewels.SetActive(false);
		typeResChicken.SetActive(false);
		typeResGold.SetActive(false);
		typeOutOfRange.SetActive(true);
		
		gameObject.SetActive(true);
	}

	public void SetOpponent(string opponentName, int opponentExperience, int opponentSkulls, int opponentID, int snapshotID)
	{
		DestroyOwnerMarker();
		
		typeOutOfRange.SetActive(false);
		
		ownerID = opponentID;
		ownerExperience = opponentExperience;
		ownerSkulls = opponentSkulls;
		this.snapshotID = snapshotID;
		
		ownerName = opponentName;
		bool isHomeIsland =  opponentID == GameState.PlayerState.UserID;
		if (!isHomeIsland)
		{
			CreateOwnerMarker();
			// The level shown is derived from the owner's experience points.
			ownerMarker.SetUp(gameObject, UserState.CalculateLevel(opponentExperience), opponentName, isHomeIsland);
			ownerMarker.gameObject.SetActive(true);
		}
	}
	
	public void Show()
	{
		gameObject.SetActive(true);
		
		// The player's own island shows only the icon for its template's resource type.
		if (ownerID == GameState.PlayerState.UserID)
		{
			typeResJewels.SetActive(template.ResourceType == GameResource.Jewels);
			typeResChicken.SetActive(template.ResourceType == GameResource.Chicken);
			typeResGold.SetActive(template.ResourceType == GameResource.Gold);
			
			typeOccupied.SetActive(false);
			typeOutOfRange.SetActive(false);
		}
		else
		{
			if (ownerID < 0)
			{
				SetUnexplored();
			}
			else
			{
				SetOccupied();
			}
		}
	}
	
	public void SetSelected(bool value)
	{
		selectionMarker.gameObject.SetActive(value);
		
		if (value)
		{	PrefabLibrary.ActiveInstance.ContextBuilding.SetActive(true);
			PrefabLibrary.ActiveInstance.ContextBuilding.GetComponent<ContextBuildings>().SetUpIsland(this);
			// The marker jumps to half size and springs up to popEndScale over 0.2 seconds with an
			// overshooting ease.
			selectionMarker.scale = popStartScale;
			HOTween.To(selectionMarker, 0.2f, new TweenParms().Prop("scale", popEndScale).Ease(EaseType.EaseOutBack));
		}	
	}
	
	void Awake()
	{
		popEndScale = selectionMarker.scale;
	}
	
	void OnDisable()
	{
		DestroyOwnerMarker();
	}
	
	private void CreateOwnerMarker()
	{
		// Destroying first keeps at most one marker per island.
		DestroyOwnerMarker();
		
		GameObject markerObject = (GameObject)Instantiate(PrefabLibrary.ActiveInstance.IslandOwnerMarker);
		// As a sibling of the island, the marker is not hidden with it, which is why OnDisable
		// destroys it.
		markerObject.transform.parent = gameObject.transform.parent;
		// Stays inactive until SetOpponent has set it up.
		markerObject.SetActive(false);
		
		ownerMarker = markerObject.GetComponent<IslandOwnerMarker>();
	}
	
	private void DestroyOwnerMarker()
	{
		if (ownerMarker != null)
		{
			Destroy(ownerMarker.gameObject);
			ownerMarker = null;
		}
	}
	
	private void SetOccupied()
	{
		typeResJewels.SetActive(false);
		typeResChicken.SetActive(false);
		typeResGold.SetActive(false);
		typeOutOfRange.SetActive(false);
		typeOccupied.SetActive(true);
	}
}
