using System.Collections.Generic;
using UnityEngine;

public class ObjectFinders {

	/// <summary>
	/// Searches the first level child objects of a game object for a gameobject with a given tag
	/// </summary>
	/// <param name="parentObject">Parent object to search children in</param>
	/// <param name="tag">Tag to search for in gameobject Tags</param>
	/// <returns>The first gameobject whos tag is the same as the search tag or null, if no matching object was found</returns>
	public static GameObject FindChildWithTag(GameObject parentObject, string tag)
	{
		GameObject go = null;
		Transform parent = parentObject.transform;
		int childCount = parent.childCount;
		for (int i = 0; i < childCount; i++)
		{
			go = parent.GetChild(i).gameObject;
			if (go.CompareTag(tag)) 
			{
				return go;
			}
		}
		return null;
	}

	/// <summary>
	/// Searches all child objects of a game object for a gameobject with a given tag
	/// </summary>
	/// <param name="parentObject">Parent object to recursively search children in</param>
	/// <param name="tag">Tag to search for in gameobject Tags</param>
	/// <returns>The first gameobject whos tag is the same as the search tag or null, if no matching object was found</returns>
	public static GameObject FindDeepChildWithTag(GameObject parentObject, string tag)
	{
		Transform parent = parentObject.transform;
		List<Transform> childrenInLowerLevels = new List<Transform>(parent.childCount);
		int childCount = parent.childCount, i = 0;
		Transform childTransform;

		for (; i < childCount; i++)
		{
			childTransform = parent.GetChild(i);
			if (childTransform.gameObject.CompareTag(tag)) 
			{
				childrenInLowerLevels.Clear();
				return childTransform.gameObject;
			}

			childrenInLowerLevels.Add(childTransform);
		}

		foreach (Transform item  in childrenInLowerLevels)
		{
			GameObject child = FindDeepChildWithTag(item.gameObject, tag);
			if (child != null) 
			{
				childrenInLowerLevels.Clear();
				return child;
			}
		}

		childrenInLowerLevels.Clear();
		return null;
	}
}
