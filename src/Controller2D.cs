/*
 * Moves an object by a requested displacement while keeping it out of colliders, using the rays
 * and skin width of its RaycastController. Move refreshes ray origins, clears the collision info,
 * then clips the step horizontally (climbing slopes up to maxSlopeAngle) and then vertically,
 * before translating. Each stage narrows _deltaMov by reference and writes flags such as below,
 * climbingSlope and slopeAngle into collisionsInfo, which PhysicsObject_Raycast reads on its next
 * step. DescendSlope and SlideDownSlope adjust the step for downhill walking and for sliding off
 * slopes steeper than the limit.
 */
using UnityEngine;

[RequireComponent(typeof(RaycastController))]
[RequireComponent(typeof(PhysicsObject_Raycast))]
public class Controller2D : MonoBehaviour
{
	protected RaycastController raycastCont;
	protected PhysicsObject_Raycast physCtrl;

	protected float	dirX, dirY;

	[SerializeField]
	private float	maxSlopeAngle;

	public float MaxSlopeAngle
	{
		get { return maxSlopeAngle; }
	}

	protected virtual void Awake()
	{
		raycastCont		= GetComponent<RaycastController>();
		physCtrl		= GetComponent<PhysicsObject_Raycast>();
	}

	public virtual void Move(Vector2 _deltaMov, bool onPlatform = false)
	{
		raycastCont.UpdateRaycastOrigins();
		// Reset must come after the origin update and before both collision passes, because each
		// pass only sets flags and never clears them.
		raycastCont.collisionsInfo.Reset();
		raycastCont.collisionsInfo.oldDeltaMovement = _deltaMov;

		if (_deltaMov.y < 0)
		{
			DescendSlope(ref _deltaMov);
		}

		// A zero x keeps the last facing direction, so the horizontal rays still probe that side
		// when standing still.
		if (_deltaMov.x != 0)
		{
			raycastCont.collisionsInfo.facingDir = (int)Mathf.Sign(_deltaMov.x);
		}

		//x vel movement
		HoriCollisions(ref _deltaMov);

		//y vel movement
		VertCollisions(ref _deltaMov);

		transform.Translate(_deltaMov);
	}

	/// <summary>
	/// Casts HRayCount rays from the bottom corner on the moving side, stepping upward, and
	/// shortens the x step to the nearest hit; only the lowest ray may start a slope climb.
	/// </summary>
	protected virtual void HoriCollisions(ref Vector2 _deltaMov)
	{
		dirX = (_deltaMov.x != 0) ? Mathf.Sign(_deltaMov.x) : raycastCont.collisionsInfo.facingDir;

		//fixed error with slopes colliders
		//raypoint needs to be a bit further from the skin to make sure collision happens
		float raycastLength = Mathf.Abs(_deltaMov.x) + raycastCont.SkinWidth;

		// A very small x step still probes two skin widths ahead, so a wall right beside the box
		// is detected even when it is not moving.
		if (Mathf.Abs(_deltaMov.x) < raycastCont.SkinWidth)
		{
			raycastLength = raycastCont.SkinWidth * 2;
		}

		for (int i = 0; i < raycastCont.HRayCount; i++)
		{
			Vector2 rayOrig = (dirX == -1) ? raycastCont.raycastOrigins.bottomLeft : raycastCont.raycastOrigins.bottomRight;

			rayOrig += Vector2.up * (raycastCont.HRaySpacing * i);
			RaycastHit2D hit = Physics2D.Raycast(rayOrig, Vector2.right * dirX, raycastLength, raycastCont.collMask);

			Debug.DrawRay(rayOrig, Vector2.right * dirX, Color.yellow);

			if (hit) //collision happened
			{
				// A zero distance means the ray began inside a collider; that ray is skipped
				// instead of stopping the move.
				if (hit.distance == 0)
				{
					continue;
				}

				//calc the slope angle the lowest-most raycast has hit
				float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);

				//check if first bottom ray has hit a valid slope
				if (i == 0 && slopeAngle <= maxSlopeAngle)
				{
					if (raycastCont.collisionsInfo.descendingSlope)
					{
						raycastCont.collisionsInfo.descendingSlope = false;
						// Touching a climbable slope while descending drops the descent and
						// restores the step as it was requested.
						_deltaMov = raycastCont.collisionsInfo.oldDeltaMovement;
					}

					float distToSlopeStart = 0;

					//if the slope we hit is different from the prev
					//we are going from flat ground to a slope
					if (slopeAngle != raycastCont.collisionsInfo.slopeAngleOld)
					{
						// Spends the step on flat ground up to the slope's start first, so only
						// the rest is climbed: for a step of 1 with 0.3 to go, ClimbSlope gets 0.7
						// and the 0.3 is added back afterwards.
						distToSlopeStart = hit.distance - raycastCont.SkinWidth;
						_deltaMov.x -= distToSlopeStart * dirX;
					}

					ClimbSlope(ref _deltaMov, slopeAngle, hit.normal);
					_deltaMov.x += distToSlopeStart * dirX;
				}

				// Runs for hits on steeper surfaces, and for other rays when no climb is under
				// way, and treats them as walls.
				if (!raycastCont.collisionsInfo.climbingSlope || slopeAngle > maxSlopeAngle)
				{
					_deltaMov.x = (hit.distance - raycastCont.SkinWidth) * dirX;
					// Shortening the ray makes later rays report only obstacles closer than this
					// one.
					raycastLength = hit.distance;

					if (raycastCont.collisionsInfo.climbingSlope)
					{
						// A wall hit during a climb shortens x, so y is recomputed to stay on the
						// slope: tan 30° × 0.5 gives about 0.29.
						_deltaMov.y = Mathf.Tan(raycastCont.collisionsInfo.slopeAngle * Mathf.Deg2Rad) * Mathf.Abs(_deltaMov.x);
					}

					raycastCont.collisionsInfo.left = (dirX == -1);
					raycastCont.collisionsInfo.right = (dirX == 1);
				}
			}
		}
	}

	/// <summary>
	/// Casts VRayCount rays from the bottom or top edge, stepping right, shortens y to the nearest
	/// hit and sets below or above; while climbing it also checks for a change in slope ahead.
	/// </summary>
	protected virtual void VertCollisions(ref Vector2 _deltaMov)
	{
		// A zero y is cast downward, so ground contact is still detected while resting.
		dirY = (_deltaMov.y != 0) ? Mathf.Sign(_deltaMov.y) : -1; //-> down

		//fix for the horizontal velocity not updating when the player is on the ground (vertical rays length is always the same)
		float raycastLength = Mathf.Abs(_deltaMov.y) + raycastCont.SkinWidth;

		for (int i = 0; i < raycastCont.VRayCount; i++)
		{
			Vector2 rayOrig = (dirY ==  -1) ? raycastCont.raycastOrigins.bottomLeft : raycastCont.raycastOrigins.topLeft; //modify the ray origin when casting up or down

			// Adding the x step casts from where the horizontal pass has already moved the box.
			rayOrig += Vector2.right * (raycastCont.VRaySpacing * i + _deltaMov.x); //modify the starting horizontal raycast position when casting up or down

			RaycastHit2D hit = Physics2D.Raycast(rayOrig, Vector2.up * dirY, raycastLength, raycastCont.collMask);

			Debug.DrawRay(rayOrig, Vector2.up * dirY, Color.red);
			if (hit) //collisions happened
			{
				_deltaMov.y = (hit.distance - raycastCont.SkinWidth) * dirY;
				raycastLength = hit.distance; //there's no need to check for collisions over the hit distance

				if (raycastCont.collisionsInfo.climbingSlope)
				{
					// A hit during a climb shortens y, so x is scaled to keep the slope ratio: at
					// 30°, y 0.2 gives x = 0.2 / tan 30° ≈ 0.35.
					_deltaMov.x = _deltaMov.y / Mathf.Tan(raycastCont.collisionsInfo.slopeAngle * Mathf.Deg2Rad) * Mathf.Sign(_deltaMov.x);
				}

				raycastCont.collisionsInfo.below = (dirY == -1);
				raycastCont.collisionsInfo.above = (dirY == 1);
			}
		}

		//fix for the horizontal velocity not updating when in a slope/not on the ground
		if (raycastCont.collisionsInfo.climbingSlope)
		{
			// Casts sideways from the height the box will reach, to find a different slope angle
			// partway through this step.
			dirX = Mathf.Sign(_deltaMov.x);
			raycastLength = Mathf.Abs(_deltaMov.x) + raycastCont.SkinWidth;

			Vector2 slopeRayOrig = ((dirX == -1) ? raycastCont.raycastOrigins.bottomLeft : raycastCont.raycastOrigins.bottomRight) + Vector2.up * _deltaMov.y;
			RaycastHit2D hit2 = Physics2D.Raycast(slopeRayOrig, Vector2.right * dirX, raycastLength, raycastCont.collMask);

			if (hit2)
			{
				float slopeAngle = Vector2.Angle(hit2.normal, Vector2.up);

				if (slopeAngle != raycastCont.collisionsInfo.slopeAngle)
				{
					// On a new angle the box stops where that slope begins and records it, so the
					// next step climbs at the new angle.
					_deltaMov.x = (hit2.distance - raycastCont.SkinWidth) * dirX;
					raycastCont.collisionsInfo.slopeAngle = slopeAngle;
					raycastCont.collisionsInfo.slopeNormal = hit2.normal;
				}
			}
		}
	}

	/// <summary>
	/// Turns a horizontal step into movement along the slope, keeping its length: at 30° a step of
	/// 1 becomes x ≈ 0.87 and y 0.5.
	/// </summary>
	protected virtual void ClimbSlope(ref Vector2 _deltaMov, float slopeAngle, Vector2 _slopeNormal)
	{
		float dist = Mathf.Abs(_deltaMov.x);
		float climbY = Mathf.Sin(slopeAngle * Mathf.Deg2Rad) * dist;

		// Only applies when the step is not already rising faster than the slope, so a jump is not
		// pulled down onto it.
		if (_deltaMov.y <= climbY)
		{
			_deltaMov.x = Mathf.Cos(slopeAngle * Mathf.Deg2Rad) * dist * Mathf.Sign(_deltaMov.x);
			_deltaMov.y = climbY;
			raycastCont.collisionsInfo.below = true;
			raycastCont.collisionsInfo.climbingSlope = true;
			raycastCont.collisionsInfo.slopeAngle = slopeAngle;
			raycastCont.collisionsInfo.slopeNormal = _slopeNormal;
		}
	}

	/// <summary>
	/// Keeps the box on a downhill slope, or makes it slide when one bottom corner is over a slope
	/// steeper than the limit.
	/// </summary>
	protected virtual void DescendSlope(ref Vector2 _deltaMov)
	{
		// fix for flickering while walking down slopes
		RaycastHit2D maxSlopeHitLeft	= Physics2D.Raycast(raycastCont.raycastOrigins.bottomLeft, Vector2.down, Mathf.Abs(_deltaMov.y) + raycastCont.SkinWidth, raycastCont.collMask);
		// Two short downward rays from the bottom corners, reaching just past the vertical step.
		RaycastHit2D maxSlopeHitRight	= Physics2D.Raycast(raycastCont.raycastOrigins.bottomRight, Vector2.down, Mathf.Abs(_deltaMov.y) + raycastCont.SkinWidth, raycastCont.collMask);

		// Exactly one corner must hit; SlideDownSlope ignores the corner that missed.
		if (maxSlopeHitLeft ^ maxSlopeHitRight)
		{
			SlideDownSlope(maxSlopeHitLeft, ref _deltaMov);
			SlideDownSlope(maxSlopeHitRight, ref _deltaMov);
		}

		if (!raycastCont.collisionsInfo.slidingDownSlope)
		{
			float dirX			= Mathf.Sign(_deltaMov.x);
			// Uses the corner behind the movement, which sits closest to a slope that drops away
			// in the moving direction.
			Vector2 rayOrig		= (dirX == -1) ? raycastCont.raycastOrigins.bottomRight : raycastCont.raycastOrigins.bottomLeft;

			RaycastHit2D hit	= Physics2D.Raycast(rayOrig, -Vector2.up, Mathf.Infinity, raycastCont.collMask);

			if (hit)
			{
				float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
				if (slopeAngle != 0 && slopeAngle <= maxSlopeAngle)
				{
					//need to fix the horizontal velocity when descending down slope
					if (Mathf.Sign(hit.normal.x) == dirX)
					{
						// Snaps to the slope only if the gap below is no larger than the drop
						// along this x step, so the box does not snap from high above.
						if (hit.distance - raycastCont.SkinWidth <= Mathf.Tan(slopeAngle * Mathf.Deg2Rad) * Mathf.Abs(_deltaMov.x))
						{
							float dist		= Mathf.Abs(_deltaMov.x);
							float descendY	= Mathf.Sin(slopeAngle * Mathf.Deg2Rad) * dist;

							// At 30° a step of 1 becomes x ≈ 0.87 and subtracts 0.5 from y,
							// following the slope instead of leaving it.
							_deltaMov.x		= Mathf.Cos(slopeAngle * Mathf.Deg2Rad) * dist * Mathf.Sign(_deltaMov.x);
							_deltaMov.y		-= descendY;

							raycastCont.collisionsInfo.slopeAngle = slopeAngle;
							raycastCont.collisionsInfo.descendingSlope = true;
							raycastCont.collisionsInfo.below = true;
							raycastCont.collisionsInfo.slopeNormal = hit.normal;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// For a corner that hit a slope steeper than maxSlopeAngle, replaces x with a push down the
	/// slope and marks the box as sliding.
	/// </summary>
	protected virtual void SlideDownSlope(RaycastHit2D currentHit, ref Vector2 _deltaMov)
	{
		//fix for flickering while walking down slopes
		if (currentHit)
		{
			float slopeAngle = Vector2.Angle(currentHit.normal, Vector2.up);

			if (slopeAngle > maxSlopeAngle)
			{
				// Horizontal push is the drop left past the hit over tan of the angle, toward the
				// normal's x side: at 60° a drop of 1 gives about 0.58.
				_deltaMov.x						= (Mathf.Abs(_deltaMov.y) - currentHit.distance) / Mathf.Tan(slopeAngle * Mathf.Deg2Rad) * Mathf.Sign(currentHit.normal.x);
				raycastCont.collisionsInfo.slopeAngle    = slopeAngle;
				raycastCont.collisionsInfo.slidingDownSlope = true;
				raycastCont.collisionsInfo.slopeNormal = currentHit.normal;
			}
		}
	}
}
