/*
 * Colours a building slot's banner sprite for a player and can lift every child sprite, inactive
 * ones included, 1000 sorting steps above other drawing; the lift is applied at most once per
 * instance and nothing here lowers it again.
 */
using UnityEngine;

/// <summary>
/// The banner of a building slot: player colour and symbol.
/// </summary>
public class ELVONEXBannerController : MonoBehaviour
{
	public GameObject SymbolObject;
	public SpriteRenderer BannerSprite;
	public Color Player1Color = new Color(0.25f, 0.45f, 1f);
	public Color Player2Color = new Color(1f, 0.25f, 0.2f);
	public Color OtherPlayerColor = Color.white;

	private bool IsVeryOver;

	public void SetPlayer(ELVONEX_PLAYER player)
	{
		if (!BannerSprite) return;
		Color color = player == ELVONEX_PLAYER.PLAYER1 ? Player1Color : player == ELVONEX_PLAYER.PLAYER2 ? Player2Color : OtherPlayerColor;
		// Keeps the sprite's current alpha, so only the RGB part comes from the player colour.
		color.a = BannerSprite.color.a;
		BannerSprite.color = color;
	}

	public void ForceToBeVeryOver()
	{
		if (IsVeryOver) return;
		IsVeryOver = true;
		foreach (SpriteRenderer spriteRenderer in gameObject.GetComponentsInChildren<SpriteRenderer>(true)) spriteRenderer.sortingOrder += 1000;
	}
}
