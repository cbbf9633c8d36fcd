/*
 * Drives one pooled squad flag. Start caches the child sprite renderers and text meshes, inactive
 * ones included, and each method that reads those arrays calls Start first, so it works before
 * Unity has run Start. Reset undoes the sorting lift, clears the texts, hides and zeroes the
 * progress bar and snaps opacity to 1 before reuse. Update eases opacity toward its target,
 * shrinks the symbol pulse and pulses the bar fill while blinking.
 */
using UnityEngine;

/// <summary>
/// A squad flag from the pool: player colour, symbol, count texts, opacity and the reload bar that
/// ranged squads fill.
/// </summary>
public class ELVONEXFlagController : MonoBehaviour
{
	public GameObject SymbolObject;
	public SpriteRenderer FlagSprite;
	public GameObject ProgressBarObject;
	public SpriteRenderer ProgressBarFill;
	public Color Player1Color = new Color(0.25f, 0.45f, 1f);
	public Color Player2Color = new Color(1f, 0.25f, 0.2f);
	public Color OtherPlayerColor = Color.white;
	public Color ReadyColor = new Color(0.2f, 1f, 0f);
	public Color CooldownColor = new Color(1f, 0.25f, 0f);
	public float OpacitySpeed = 4f;

	[System.NonSerialized] public ELVONEXTileController TileUnder;

	private TextMesh[] TextMeshes;
	private SpriteRenderer[] Renderers;
	private Vector3 SymbolScale = Vector3.one;
	private float LastValue;
	private float Opacity = 1f;
	private float TargetOpacity = 1f;
	private float SymbolScaleTimer;
	private bool IsBlinking;
	private bool IsVeryOver;
	private bool WasStarted;

	public float GetLastValue { get { return LastValue; } }

	public void Start()
	{
		// This guard lets Reset, GetTextMeshes, ApplyOpacity and ChangeSortingOrder call Start
		// freely while the caching runs only once.
		if (WasStarted) return;
		WasStarted = true;
		TextMeshes = gameObject.GetComponentsInChildren<TextMesh>(true);
		Renderers = gameObject.GetComponentsInChildren<SpriteRenderer>(true);
		if (SymbolObject) SymbolScale = SymbolObject.transform.localScale;
		if (ProgressBarObject) ProgressBarObject.SetActive(false);
	}

	/// <summary>
	/// Back to the pooled defaults before the flag is handed out again.
	/// </summary>
	public void Reset()
	{
		Start();
		// Subtracts the +1000 from ForceToBeVeryOver before clearing the flag; otherwise a reused
		// flag would keep drawing on top.
		if (IsVeryOver) ChangeSortingOrder(-1000);
		IsVeryOver = false;
		TileUnder = null;
		IsBlinking = false;
		SymbolScaleTimer = 0f;
		if (SymbolObject) SymbolObject.transform.localScale = SymbolScale;
		foreach (TextMesh text in TextMeshes) text.text = string.Empty;
		SetIsProgressBar(false, true);
		SetOpacity(1f, true);
	}

	void Update()
	{
		if (Opacity != TargetOpacity) {
			// Moves OpacitySpeed units per second: with the default 4, a fade from 1 to 0 takes
			// 0.25 s.
			ApplyOpacity(Mathf.MoveTowards(Opacity, TargetOpacity, Time.deltaTime * OpacitySpeed));
		}
		if (SymbolScaleTimer > 0f && SymbolObject) {
			// The timer drops from 1 to 0 in about a third of a second, shrinking the symbol from
			// 1.3 times its cached scale back to normal.
			SymbolScaleTimer = Mathf.Max(0f, SymbolScaleTimer - Time.deltaTime * 3f);
			SymbolObject.transform.localScale = SymbolScale * (1f + 0.3f * SymbolScaleTimer);
		}
		if (ProgressBarFill) {
			Color color = ProgressBarFill.color;
			// While blinking, alpha swings between 0 and Opacity at 12 radians per second, about
			// 1.9 pulses a second; otherwise it equals Opacity.
			color.a = Opacity * (IsBlinking ? 0.5f + 0.5f * Mathf.Sin(Time.time * 12f) : 1f);
			ProgressBarFill.color = color;
		}
	}

	public void SetPlayer(ELVONEX_PLAYER player)
	{
		if (!FlagSprite) return;
		Color color = player == ELVONEX_PLAYER.PLAYER1 ? Player1Color : player == ELVONEX_PLAYER.PLAYER2 ? Player2Color : OtherPlayerColor;
		color.a = FlagSprite.color.a;
		FlagSprite.color = color;
	}

	public TextMesh[] GetTextMeshes()
	{
		Start();
		return TextMeshes;
	}

	public void SetOpacity(float alpha, bool immediate)
	{
		TargetOpacity = alpha;
		// Without immediate only the target changes, and Update fades toward it.
		if (immediate) ApplyOpacity(alpha);
	}

	void ApplyOpacity(float alpha)
	{
		Start();
		Opacity = alpha;
		foreach (SpriteRenderer spriteRenderer in Renderers) {
			Color color = spriteRenderer.color;
			color.a = alpha;
			spriteRenderer.color = color;
		}
		foreach (TextMesh text in TextMeshes) {
			Color color = text.color;
			color.a = alpha;
			text.color = color;
		}
	}

	public void DoSymbolScaleAnim()
	{
		SymbolScaleTimer = 1f;
	}

	/// <summary>
	/// Draws the flag above everything else (setup slots).
	/// </summary>
	public void ForceToBeVeryOver()
	{
		if (IsVeryOver) return;
		IsVeryOver = true;
		ChangeSortingOrder(1000);
	}

	void ChangeSortingOrder(int add)
	{
		Start();
		foreach (SpriteRenderer spriteRenderer in Renderers) spriteRenderer.sortingOrder += add;
		foreach (TextMesh text in TextMeshes) {
			// A TextMesh has no sorting order of its own, so its MeshRenderer is shifted instead.
			MeshRenderer meshRenderer = text.GetComponent<MeshRenderer>();
			if (meshRenderer) meshRenderer.sortingOrder += add;
		}
	}

	public void SetIsProgressBar(bool show, bool resetValue)
	{
		// Compares with activeSelf so SetActive is called only when the state really changes.
		if (ProgressBarObject && ProgressBarObject.activeSelf != show) ProgressBarObject.SetActive(show);
		if (resetValue) SetProgressBarValue(0f);
	}

	/// <summary>
	/// Tints the bar frame with the player colour; blink makes the fill pulse.
	/// </summary>
	public void SetProgressBarPlayer(ELVONEX_PLAYER player, bool blink)
	{
		IsBlinking = blink;
		SpriteRenderer frame = ProgressBarObject ? ProgressBarObject.GetComponent<SpriteRenderer>() : null;
		if (frame) {
			Color color = player == ELVONEX_PLAYER.PLAYER1 ? Player1Color : player == ELVONEX_PLAYER.PLAYER2 ? Player2Color : OtherPlayerColor;
			color.a = frame.color.a;
			frame.color = color;
		}
	}

	public void SetProgressBarCooldownState(bool exhausted)
	{
		if (!ProgressBarFill) return;
		Color color = exhausted ? CooldownColor : ReadyColor;
		color.a = ProgressBarFill.color.a;
		ProgressBarFill.color = color;
	}

	public void SetProgressBarValue(float value)
	{
		LastValue = value;
		if (!ProgressBarFill) return;
		Vector3 scale = ProgressBarFill.transform.localScale;
		// Only the y scale carries the value, so 0 is empty and 1 the full bar height; LastValue
		// is kept even without a fill renderer.
		scale.y = value;
		ProgressBarFill.transform.localScale = scale;
	}
}
