/*
 * Fills a floating label with a level and display name, widens its sliced background to fit the
 * name, shows the alliance variant for other members of the player's alliance, and gives the
 * target object to the required Follow3dObject so the label tracks it.
 */
using UnityEngine;

[RequireComponent(typeof(Follow3dObject))]
public class IslandOwnerMarker : MonoBehaviour
{
    public tk2dTextMesh Level;
    public tk2dTextMesh Name;
    public tk2dSprite blue;
    public tk2dUILayout bgSlice;
    public tk2dSlicedSprite sliceSpriteAlliance, sliceSpriteEnemy;

    Vector3 maxBounds;

    public void SetUp(GameObject target, int level, string name, bool isplayer)
    {

        Name.text = Tutorial.getTutorialNpcName(name);
        Level.text = level.ToString();
        maxBounds = bgSlice.GetMaxBounds();

        Bounds nameBounds = Name.GetEstimatedMeshBoundsForString(Name.text);
        Bounds sampleBounds = Name.GetEstimatedMeshBoundsForString("wonderboy");

        // The right edge is the wider of the name and a fixed sample string, plus 0.05, so short
        // names never shrink the background below the sample's width.
        maxBounds.x = Mathf.Max(nameBounds.max.x, sampleBounds.max.x) + 0.05f;

        bgSlice.SetBounds(bgSlice.GetMinBounds(), maxBounds);

        // The membership test uses the raw name argument, not the converted display text.
        if (PlayerAlliance.isMember(name) && name != GameState.PlayerState.Name)
        {
            sliceSpriteAlliance.gameObject.SetActive(true);
            sliceSpriteEnemy.gameObject.SetActive(false);
        }


        GetComponent<Follow3dObject>().Target = target;
    }


}
