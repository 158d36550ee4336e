/// <summary>
/// Agent types that SoundHelper's sound rules name but this game's templates do not have. Template
/// type ids are positive, so no agent matches these negative ids and the rules naming them never
/// apply. The agent types the game has are in SpecialIDsTable.
/// </summary>
public static class AgentsDefinitions
{
	public enum ID
	{
		BRAVE = -1,
		HUNTER = -2,
		MARSH = -3,
		BONEY = -4,
		SHAMAN = -5,
		GIANT = -6
	}

	public enum ID_ENEMY
	{
		GRAAL_ORC = -101,
		GRAAL_RANGER = -102,
		GRAAL_NECROMANCER = -103,
		GRAAL_TOTEM = -104,
		GRAAL_SCOUT = -105
	}
}
