/// <summary>
/// The sound names an agent voices, as SoundHelper.playAgentSound takes them (its sound groups are
/// named "&lt;agent type&gt;_&lt;sound name&gt;").
/// </summary>
public static class VocalizationType
{
	public const string YEAH = "yeah";
	public const string PAIN = "pain";
	public const string DIE = "die";
	public const string ATTACK = "attack";
}
