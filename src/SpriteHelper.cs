using System;
using System.Linq;
using UnityEngine;

public static class SpriteHelper
{
    public static void SetBuildingSpriteFrom(tk2dSprite destination, GameObject source, BuildingTemplate template)
    {
		tk2dSprite temp = GetBuildingSpriteFrom(source, template);

		destination.SetSprite(temp.Collection, temp.GetCurrentSpriteDef().name);
    }

	public static tk2dSprite GetBuildingSpriteFrom(GameObject source, BuildingTemplate template)
	{
		GameObject spriteObj = null;
		tk2dSprite sprite = null;

		if (template.Filter.Contains(BuildingFilter.SHIP_BIT))
		{
			source = PrefabDB.ActiveInstance.GetBuildingPrefab(template.TypeID, template.Level);
		}

		spriteObj = FindSprite(source, "BuildingSprite");

		if (spriteObj == null)
		{
#if UNITY_FLASH || UNITY_XBOX360 && !UNITY_EDITOR
			Debug.LogWarning("There was no sprite object in a building prefab! Using default.");
#else
			Debug.LogWarning("There was no sprite object in a building prefab! Using default.", source);
#endif

            spriteObj = FindSprite(PrefabLibrary.ActiveInstance.UnknownBuildingPrefab, "BuildingSprite");
		}

		if (template.Filter.Contains(BuildingFilter.SHOOTER_BIT))
		{
            spriteObj = FindSprite(spriteObj, "BuildingSpriteAnim");

            sprite = spriteObj.GetComponent<tk2dSprite>();
        }
        else
        {
           sprite = spriteObj.GetComponent<tk2dSprite>();
        }

		return sprite;
	}

    public static void SetSpriteFrom(tk2dSprite destination, GameObject source, string tag)
    {
		tk2dSprite temp = GetSpriteFrom(source, tag);

		destination.SetSprite(temp.Collection, temp.GetCurrentSpriteDef().name);
    }

	public static void CopySpriteFrom(tk2dSprite destination, tk2dSprite source)
	{
		destination.SetSprite(source.Collection, source.GetCurrentSpriteDef().name);
	}

	public static tk2dSprite GetSpriteFrom(GameObject source, string tag)
	{
		GameObject spriteObj = FindSprite(source, tag);

		if (spriteObj == null)
        {
#if UNITY_FLASH || UNITY_XBOX360 && !UNITY_EDITOR
			Debug.LogWarning("There was no sprite object tagged as \"" + tag + "\" in the prefab \"" + source.name + "\"! Using default.");
#else
			Debug.LogWarning("There was no sprite object tagged as \"" + tag + "\" in the prefab \"" + source.name + "\"! Using default.", source);
#endif

            spriteObj = FindSprite(PrefabLibrary.ActiveInstance.UnknownBuildingPrefab, "BuildingSprite");
        }

        return spriteObj.GetComponent<tk2dSprite>();
    }

    public static GameObject FindSprite(GameObject prefab, string tag)
    {
        GameObject result = null;

        for (int i = 0, count = prefab.transform.childCount; i < count; i++)
        {
            GameObject gObj = prefab.transform.GetChild(i).gameObject;

            if (gObj.CompareTag(tag))
            {
                return gObj;
            }

			result = FindSprite(gObj, tag);

			if (result != null)
			{
				return result;
			}
        }

        return result;
    }
}
