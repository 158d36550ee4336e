// Stands in for 2D Toolkit's tk2dSpriteCollectionData (a sprite collection asset); headless, it holds no art.
using UnityEngine;

/// <summary>
/// A sprite collection; sprites keep a reference to it and hand it on to SetSprite.
/// </summary>
public class tk2dSpriteCollectionData : Object
{
}
