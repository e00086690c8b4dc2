/*
 * Keeps the ray origins and ray spacing that box-collider movement casts from, plus a per-step
 * record of what was hit. Awake caches the collider and sets the mask to the layers that the
 * object's own layer collides with in the physics settings. Start derives ray counts and spacing
 * from the collider size once, so later size changes need CalculateRaySpacing called again. Each
 * move calls UpdateRaycastOrigins to get the current corners, inset by the skin width.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class RaycastController : MonoBehaviour {

	/// <summary>
	/// Target gap between neighbouring rays in world units; the real spacing is stretched so the
	/// rays span the whole edge.
	/// </summary>
	private const float distBetweenRays = .25f;
	/// <summary>
	/// Ray origins sit this far inside the collider, so rays start within the box yet still reach
	/// surfaces it touches.
	/// </summary>
	private float skinWidth = .015f;

	private int hRayCount;
	private int vRayCount;
	private float hRaySpacing;
	private float vRaySpacing;

	public LayerMask collMask;

	private BoxCollider2D coll;
	public RaycastOrigins raycastOrigins;
	public CollisionInfo collisionsInfo;


	public float SkinWidth {
		get { return skinWidth; }
	}

	public int HRayCount {
		get { return hRayCount; }
	}

	public int VRayCount {
		get { return vRayCount; }
	}

	public float HRaySpacing {
		get { return hRaySpacing; }
	}

	public float VRaySpacing {
		get { return vRaySpacing; }
	}


	private void Awake() {
		coll = GetComponent<BoxCollider2D>();
		collMask = Physics2D.GetLayerCollisionMask(gameObject.layer);
	}

	private void Start() {
		CalculateRaySpacing();
	}

	/// <summary>
	/// Update the positions of the rays.
	/// </summary>
	public void UpdateRaycastOrigins() {
		Bounds bounds = coll.bounds;
		// A negative Expand shrinks the box by skinWidth on every side.
		bounds.Expand(skinWidth * -2);

		raycastOrigins.bottomLeft = new Vector2(bounds.min.x, bounds.min.y);
		raycastOrigins.bottomRight = new Vector2(bounds.max.x, bounds.min.y);
		raycastOrigins.topLeft = new Vector2(bounds.min.x, bounds.max.y);
		raycastOrigins.topRight = new Vector2(bounds.max.x, bounds.max.y);
	}

	/// <summary>
	/// Based on the distance between rays, calculate the number and distance between horizontal and vertical rays.
	/// </summary>
	public void CalculateRaySpacing() {
		Bounds bounds = coll.bounds;
		bounds.Expand(skinWidth * -2);

		// Calculate amount of rays needed for side collision //
		float width = bounds.size.x;
		float height = bounds.size.y;

		// An inset height of 1.0 gives 4 rays at 1.0 / 3 ≈ 0.333 apart, which puts the first and
		// last ray on the edges. Spacing divides by count minus one, so each side needs at least
		// 0.375 to get two rays.
		hRayCount = Mathf.RoundToInt(height / distBetweenRays);
		vRayCount = Mathf.RoundToInt(width / distBetweenRays);

		hRaySpacing = bounds.size.y / (hRayCount - 1);
		vRaySpacing = bounds.size.x / (vRayCount - 1);
	}

	/// <summary>
	/// Updates the Layer Mask.
	/// </summary>
	public void UpdateRaycastCollisionMask() {
		// The mask is otherwise only read in Awake, so call this after changing the object's
		// layer.
		collMask = Physics2D.GetLayerCollisionMask(gameObject.layer);
	}

	public struct RaycastOrigins {
		public Vector2 topLeft, topRight;
		public Vector2 bottomLeft, bottomRight;
	}

	/// <summary>
	/// Reset leaves facingDir and oldDeltaMovement untouched, so facing persists across steps and
	/// is read as +1 or -1 by input and movement code.
	/// </summary>
	public struct CollisionInfo {
		public int facingDir;

		// Checks Colliding Sides or Edges //
		public bool above, below;
		public bool left, right;

		// Checks Slope Info //
		public bool climbingSlope;
		public bool descendingSlope;
		public bool slidingDownSlope;
		public float slopeAngle, slopeAngleOld;
		public Vector2 slopeNormal;

		// Current Delta Movement //
		public Vector2 oldDeltaMovement;

		public void Reset() {
			above = below = false;
			left = right = false;

			climbingSlope = false;
			descendingSlope = false;
			slidingDownSlope = false;
			slopeNormal = Vector2.zero;

			// Copying before clearing keeps the previous step's slope angle available for one more
			// step.
			slopeAngleOld = slopeAngle;
			slopeAngle = 0;
		}
	}
}
