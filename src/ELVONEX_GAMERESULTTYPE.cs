/// <summary>
/// Result of a finished battle, seen from PLAYER1's side.
/// </summary>
public enum ELVONEX_GAMERESULTTYPE
{
	DRAW,
	PLAYER1WINS,
	PLAYER2WINS
}
