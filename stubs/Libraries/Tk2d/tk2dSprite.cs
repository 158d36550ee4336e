// Stands in for 2D Toolkit's tk2dSprite (a plain sprite); everything it needs is in tk2dBaseSprite.
/// <summary>
/// A plain sprite.
/// </summary>
public class tk2dSprite : tk2dBaseSprite
{
}
