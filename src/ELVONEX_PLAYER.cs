/// <summary>
/// A side of the game. PLAYER1..NONE are the values a squad or tile can hold (0..3, used as array
/// indexes); MAX is the "any player" value, INVALID and NULL mark an unset player.
/// </summary>
public enum ELVONEX_PLAYER
{
	PLAYER1 = 0,
	PLAYER2 = 1,
	NEUTRAL = 2,
	NONE = 3,
	MAX = 4,
	INVALID = 5,
	NULL = 6
}
