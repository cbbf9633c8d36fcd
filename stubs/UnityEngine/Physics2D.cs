// Stands in for UnityEngine's 2D colliders; no physics runs, they only keep their values.
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
	}
}
