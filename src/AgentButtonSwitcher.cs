using UnityEngine;

/// <summary>
/// Sits on the hire-agent button of the building context menu and shows the icon of the kind of
/// agent the selected building trains. Icons[i] belongs to the building type BuildingTypeIDs[i].
/// </summary>
public class AgentButtonSwitcher : MonoBehaviour
{
	/// <summary>
	/// Building type IDs, matched by index with Icons; set in the inspector.
	/// </summary>
	public int[] BuildingTypeIDs;

	/// <summary>
	/// One icon object per entry of BuildingTypeIDs; the first is the default for a type with no
	/// entry of its own.
	/// </summary>
	public GameObject[] Icons;

	/// <summary>
	/// Shows the icon of the building type typeID and hides the others.
	/// </summary>
	public void setIcon(int typeID)
	{
		if (Icons == null || Icons.Length <= 0)
		{
			return;
		}

		int shownIndex = 0;
		if (BuildingTypeIDs != null)
		{
			// Only indices that have an icon count, so a longer ID list cannot select past Icons.
			for (int i = 0; i < BuildingTypeIDs.Length && i < Icons.Length; i++)
			{
				if (BuildingTypeIDs[i] == typeID)
				{
					shownIndex = i;
					break;
				}
			}
		}

		for (int i = 0; i < Icons.Length; i++)
		{
			if (Icons[i] != null)
			{
				Icons[i].SetActive(i == shownIndex);
			}
		}
	}
}
