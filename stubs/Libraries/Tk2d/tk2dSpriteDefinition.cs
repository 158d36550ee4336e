// Stands in for 2D Toolkit's tk2dSpriteDefinition (one sprite of a collection); headless, only its name.
/// <summary>
/// One sprite of a collection, known by its name.
/// </summary>
public class tk2dSpriteDefinition
{
	public string name;
}
