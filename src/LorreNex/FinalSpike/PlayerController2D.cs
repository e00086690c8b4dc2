/*
 * Moves the player by one step's displacement after clipping it against colliders found by
 * raycasts. Move refreshes the ray origins, clears the last step's collision flags and stores the
 * requested displacement. It then runs the horizontal and vertical checks, which shrink the
 * displacement in place before the transform is translated. The vertical check also marks the
 * player grounded on hits against layer 12. While sliding, or jumping straight out of a slide, it
 * casts an extra upward row of rays.
 */
using UnityEngine;

namespace LorreNex.FinalSpike {
	public class PlayerController2D : Controller2D {

		/// <summary>
		/// Order matters: origins and flags must be fresh before either pass, and the horizontal
		/// pass runs first so its clipped x is the one used to offset the vertical rays.
		/// </summary>
		public override void Move(Vector2 _deltaMov, bool onPlatform = false) {
			raycastCont.UpdateRaycastOrigins();
			raycastCont.collisionsInfo.Reset();
			raycastCont.collisionsInfo.oldDeltaMovement = _deltaMov;

			HoriCollisions(ref _deltaMov);
			VertCollisions(ref _deltaMov);

			transform.Translate(_deltaMov);
		}

		protected override void VertCollisions(ref Vector2 _deltaMov) {

			// Zero vertical movement still casts downward, so ground contact is found on every
			// step even while standing still.
			dirY = (_deltaMov.y == 0) ? -1 : Mathf.Sign(_deltaMov.y);
			// The skin width is added because origins sit inset by that much; moving down 0.1
			// casts 0.115.
			float rayLength = Mathf.Abs(_deltaMov.y) + raycastCont.SkinWidth;

			for(int i = 0; i < raycastCont.VRayCount; i++) {
				Vector2 rayOrigin = (dirY == -1) ? raycastCont.raycastOrigins.bottomLeft : raycastCont.raycastOrigins.topLeft;
				// Rays are spread across the width at VRaySpacing and shifted by this step's x, so
				// they test where the box will be after horizontal movement.
				rayOrigin += Vector2.right * (raycastCont.VRaySpacing * i + _deltaMov.x);
				RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.up * dirY, rayLength, raycastCont.collMask);
				Debug.DrawRay(rayOrigin, Vector2.up * dirY, Color.red);

				if(hit) {
					// Stops the movement at skin distance from the hit, and shortening rayLength
					// means later rays only count closer hits. A downward hit at 0.065 gives y =
					// -0.05.
					_deltaMov.y = (hit.distance - raycastCont.SkinWidth) * dirY;
					rayLength = hit.distance;

					if(raycastCont.collisionsInfo.climbingSlope) {
						// On a slope, x is rebuilt from the clipped y and the slope angle so the
						// move stays along the slope.
						_deltaMov.x = _deltaMov.y / Mathf.Tan(raycastCont.collisionsInfo.slopeAngle * Mathf.Deg2Rad) * Mathf.Sign(_deltaMov.x);
					}

					raycastCont.collisionsInfo.below = (dirY == -1);

					// Collides with platform, set above or below platform //
					if(raycastCont.collisionsInfo.below && hit.transform.gameObject.layer == 12) {
						GetComponent<PlayerState>().isGrounded = true;
					}
				}
			}

			// State transitions requiring an additional ray from top of player //
			if((GetComponent<PlayerState>().currentState == PlayerStates.SLIDING)
				|| ((GetComponent<PlayerState>().previousState == PlayerStates.SLIDING) && (GetComponent<PlayerState>().currentState == PlayerStates.JUMPING))) {

				// The upward pass reuses rayLength as the first pass left it. A hit here replaces
				// _deltaMov.y with an upward clip and sets above.
				dirY = 1;

				for(int i = 0; i < raycastCont.VRayCount; i++) {
					Vector2 rayOrigin = (dirY == -1) ? raycastCont.raycastOrigins.bottomLeft : raycastCont.raycastOrigins.topLeft;
					rayOrigin += Vector2.right * (raycastCont.VRaySpacing * i + _deltaMov.x);
					RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.up * dirY, rayLength, raycastCont.collMask);
					Debug.DrawRay(rayOrigin, Vector2.up * dirY, Color.red);

					if(hit) {
						_deltaMov.y = (hit.distance - raycastCont.SkinWidth) * dirY;
						rayLength = hit.distance;

						if(raycastCont.collisionsInfo.climbingSlope) {
							_deltaMov.x = _deltaMov.y / Mathf.Tan(raycastCont.collisionsInfo.slopeAngle * Mathf.Deg2Rad) * Mathf.Sign(_deltaMov.x);
						}

						raycastCont.collisionsInfo.above = (dirY == 1);
					}
				}
			}

		} // END VertCollisions //
	} // END PlayerController2D //
}
