/// <summary>
/// Building types that SoundHelper's attack sound rules name but this game's templates do not
/// have. Template type ids are positive, so no building matches these negative ids and its own
/// attack sound group is used.
/// </summary>
public static class BuildingDefinitions
{
	public enum ID_WAVE
	{
		LIGHHOUSE = -1,
		VIKING_FORGE = -2
	}
}
