/*
 * Moves its object around an ellipse centred on CenterPosition, adds a vertical bob, and eases the
 * radius and sprite opacity in. While an ELVONEXEmoKid component is on the same object, it fades
 * out instead and the orbit widens. Position follows the target through a lerp each frame, in
 * local or world space.
 */
using UnityEngine;

public class ELVONEXCircularAnimation : MonoBehaviour
{
    public float TimeToBorn = 0f;
    [HideInInspector]
    public float TimeOfLife = 0f;
    private SpriteRenderer MySpriteRenderer;
    private bool HaveMySpriteRenderer;

    public bool InLocalSpace = false;

    public bool WithOpacityChange = true;
    private float Opacity = 1f;

	private float AnimTimer = 0f;
	public Vector3 CenterPosition = Vector3.zero;

    public float BeginPhase = 0f;
	public float Speed = 0.1f;

	private float DefaultRadius = 0.4f;
	public float Radius = 0.4f;

	public Vector2 ShapeRatio = Vector2.one;

    private float BouncingTimer = 0f;
    public float BouncingBeginPhase = 0f;
	public float BouncingSpeed = 1f;
	public float BouncingSpread = 0.1f;


	void Awake () 
	{
		// Ratios are kept at least 0.001 so neither axis collapses to a line.
		ShapeRatio.x = Mathf.Max(ShapeRatio.x,0.001f);
		ShapeRatio.y = Mathf.Max(ShapeRatio.y,0.001f);
        
        // A random bob phase between 0 and 1 keeps instances out of step; any inspector value is
        // overwritten.
        BouncingBeginPhase = Random.value;

        MySpriteRenderer = GetComponent<SpriteRenderer>();
        if (MySpriteRenderer)
            HaveMySpriteRenderer = true;

		// The inspector Radius becomes the target radius and the orbit starts from zero, so it
		// grows in.
		DefaultRadius = Radius;
		Radius = 0f;
	}


    void Update()
    {
        // TimeToBorn counts down six times faster than real time, e.g. 0.6 gives a 0.1 second
        // delay before anything moves.
        TimeToBorn -= Time.deltaTime * 6f;
        if (TimeToBorn > 0)
            return;

        TimeOfLife += Time.deltaTime;

        float finalRaduis = DefaultRadius;
        // A ELVONEXEmoKid component switches to fade-out: the radius widens by up to 1 as opacity goes
        // from 1 to 0.
        if (GetComponent<ELVONEXEmoKid>())
        {
            Opacity = Mathf.Clamp( Opacity - Time.deltaTime, 0f, 1f);
            finalRaduis = DefaultRadius + (1f - Opacity);
        }
        else
        {
            Opacity = Mathf.Clamp( Opacity + Time.deltaTime, 0f, 1f);
			finalRaduis = DefaultRadius * Opacity;
        }
        // Radius eases toward its target at rate 4 per second rather than jumping; fading in,
        // opacity reaches 1 after one second, so the target rises from 0 to DefaultRadius.
        Radius = Mathf.Lerp(Radius, finalRaduis, Time.deltaTime * 4f);

        if (WithOpacityChange && HaveMySpriteRenderer)
        {
            Color col = MySpriteRenderer.color;
            col.a = Opacity;
            MySpriteRenderer.color = col;
        }


        // BouncingTimer wraps within 0 to 1, one bob cycle every 1/BouncingSpeed seconds.
        BouncingTimer += Time.deltaTime * BouncingSpeed;
        if (BouncingTimer >= 1f)
            BouncingTimer -= 1f;


        Vector3 finalPos = Vector3.zero;
        // One orbit takes 1/Speed seconds, e.g. 10 seconds at 0.1; Time.time is global, so orbits
        // with the same BeginPhase move in step.
        finalPos.x = Mathf.Sin((Time.time * Speed + BeginPhase) * 2f * Mathf.PI) * Radius * ShapeRatio.x;
        finalPos.y = Mathf.Cos((Time.time * Speed + BeginPhase) * 2f * Mathf.PI) * Radius * ShapeRatio.y
            + Mathf.Cos((BouncingTimer + BouncingBeginPhase) * 2f * Mathf.PI) * BouncingSpread;

        if (InLocalSpace)
        {
            this.transform.localPosition = Vector3.Lerp(this.transform.localPosition, CenterPosition + finalPos, Time.deltaTime * 4f);
        }
        else
        {
            this.transform.position = Vector3.Lerp(this.transform.position, CenterPosition + finalPos, Time.deltaTime * 4f);
        }
    }
}
