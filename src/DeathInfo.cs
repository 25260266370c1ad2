/// <summary>
/// Records how a character died and the name and difficulty of its last chunk.
/// </summary>
public class DeathInfo
{
	public enum DeathBy
	{
		Unknown,
		Precipice,
		FallingTile,
		SpringboardToNowhere,
		SupergoatImpossibleJump,
		Lightning,
		Boulder,
		Log,
		Drowning,
		Starving,
		Trampoline,
		TrampolineNotSuper
	}

	public DeathBy deathBy { get; set;}

	public string lastChunkName;
	public string lastChunkDifficulty;
}
