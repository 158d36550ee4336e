/// <summary>
/// The physics layers the code tests. BuildingFactory puts every building, walls included, on
/// layer 8, the layer the building raycasts mask with 1 &lt;&lt; 8.
/// </summary>
public enum Layer
{
	MappingWall = 8
}
