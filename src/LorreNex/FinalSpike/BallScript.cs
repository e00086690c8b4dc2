/*
 * Moves a 2D volleyball through a rally and reacts to whatever it touches. Awake builds the shadow
 * and the trail and prediction-line renderers, then parks the ball in WAITING. Each physics step,
 * FixedUpdate promotes HITUP to FALLING, adjusts gravity for charged balls, follows the ball with
 * its shadow and checks the viewport for play and out-of-bounds. Move, which overrides the base
 * controller's movement step, translates the ball and then runs CollisionScan. CollisionScan
 * passes one ray hit to ProcessCollisions, which chooses between a headbump, charge, stun, spike
 * or set, net rebound, score or out. SetCurrentState applies the exit and entry effects of each
 * state, and the static stun, fatigue and serve-side values are shared by every ball.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace LorreNex.FinalSpike
{
    /// <summary>
    /// Ball controller built on Controller2D, whose physCtrl (velocity and gravity) and raycastCont
    /// (ray origins, collision mask, per-move collision flags) it drives directly.
    /// </summary>
    public class BallScript : Controller2D
    {
        #region Public Variables
        /// <summary>
        /// Viewport-space limits, read as x minimum, x maximum, y minimum and y maximum. For
        /// example, once the ball is in play, a viewport x of 1.3 exceeds 1.25 and triggers
        /// BallOutOfBounds. The field is static, so changing it affects every ball.
        /// </summary>
        public static Vector4 screenBounds = new Vector4(-0.25f, 1.25f, -0.25f, 3.25f);
        /// <summary>
        /// Fatigue unit for body bumps; ApplyHeadbumpVelocity adds half of it (0.5 with the
        /// default) to the bumping player when the ball's own scan reported floor or side contact.
        /// </summary>
        public static float BodyBumpFatigue = 1;
        #endregion

        #region Protected Variables
        #endregion

        #region Private Variables
        private int currentNumHits;
        /// <summary>
        /// Serve side compared against ServeLineScript.ID when the ball leaves WAITING; this class
        /// only reads it.
        /// </summary>
        public static int LastServedSide = 0;
        private float lastBallContactTime;
        /// <summary>
        /// Trail width captured in Awake before any state doubles it; Stun and the exit from the
        /// flaming states restore it from here.
        /// </summary>
        private float defaultTrailRenWidth;
        /// <summary>
        /// Static stun strength taken from the spiker's spikePower on charged sets, charged spikes
        /// and deflections. For example, spikePower 10 deflected from SPIKED stores 12.5, and from
        /// FSPIKED stores 15.
        /// </summary>
        public static float CurrentStunValue = 0.0f;
        /// <summary>
        /// Velocity of the most recent spike, kept so that a set against a spiked ball can send it
        /// back reversed.
        /// </summary>
        private Vector2 lastSpikeVelocity;
        /// <summary>
        /// -1 means no player has touched the ball yet; ScoreBall and the hit-based BallOutOfBounds
        /// treat a landing with -1 as a fault.
        /// </summary>
        private int lastHitID = -1;

        // Body hit values
        private float ballBodyHitVelY = 45;

        // Game Objects & Components
        private GameObject shadowPrefab;
        /// <summary>
        /// Shadow is a separate scene object, not a child, so FixedUpdate moves it every step and
        /// OnDestroy removes it with the ball.
        /// </summary>
        private GameObject shadow;
        /// <summary>
        /// Flame effect spawned on charged spikes and sets; it is not parented, and it is destroyed
        /// when the ball leaves FSPIKED, PSET or DEFLECTED.
        /// </summary>
        private GameObject ballFlames;
        /// <summary>
        /// Pulsing child sprite shown only while the ball is charged.
        /// </summary>
        private GameObject ballAura;
        /// <summary>
        /// Spike prediction line from the ball to the first surface along the spike direction.
        /// </summary>
        private LineRenderer lineRen;
        /// <summary>
        /// Trail tinted with the color of the last player to touch the ball.
        /// </summary>
        private TrailRenderer trailRen;
        /// <summary>
        /// Plays the HitUp animation on entry to HITUP.
        /// </summary>
        private Animator animator;
        #endregion

        #region Public Accessors
        /// <summary>
        /// Read-only view of the last toucher's player ID.
        /// </summary>
        public int LastHitID
        {
            get { return lastHitID; }
        }

        /// <summary>
        /// Becomes true once the ball enters the middle 90% of the viewport width and is never
        /// cleared here; it gates both CollisionScan and the out-of-bounds test.
        /// </summary>
        public bool inPlay { get; protected set; }
        /// <summary>
        /// Set once by ScoreBall or BallOutOfBounds; afterwards Move stops translating and
        /// FixedUpdate keeps destroying the effects.
        /// </summary>
        public bool hasScored { get; protected set; }
        /// <summary>
        /// Marks a landing before any player touched the ball; it also stops FixedUpdate from
        /// re-enabling the collider.
        /// </summary>
        public bool ballFault { get; protected set; }
        public bool ballOut { get; protected set; }
        /// <summary>
        /// True between ChargeBall and the next spike, set, stun or deflection; while it holds,
        /// FixedUpdate lowers gravity and keeps the aura alive.
        /// </summary>
        public bool ballCharged { get; protected set; }
        public BallStates currentState { get; protected set; }
        public BallStates previousState { get; protected set; }
        #endregion

        #region Unity Script Cycle
        /// <summary>
        /// Setup order matters: the trail width must be read before any state can double it, and
        /// SetCurrentState at the end relies on physCtrl and the animator.
        /// </summary>
        protected override void Awake()
        {
            // Inherited setup runs first so the base controller members are ready before this
            // method uses them.
            base.Awake();

            // Initialize DoTween
            DOTween.Init();

            // Get animator
            animator = GetComponent<Animator>();

            // Get the main color from the level manager and apply it at the start
            GetComponent<SpriteRenderer>().color = GameObject.FindObjectOfType<LevelManager>().ballColor;

            // Create shadow
            shadowPrefab = Resources.Load("Prefabs/Game Objects/BallShadow") as GameObject;
            // The shadow spawns at a fixed height; only its x follows the ball later.
            shadow = Instantiate(shadowPrefab, new Vector3(transform.position.x, -8.5f, 0), Quaternion.identity);

            // Get line renderer
            lineRen = GetComponent<LineRenderer>();

            // Get Trail Renderer
            trailRen = GetComponent<TrailRenderer>();
            // The width is stored before the trail is touched so it can serve as the reset value.
            defaultTrailRenWidth = trailRen.startWidth;
            // The trail stays hidden until the first player or spiker contact turns it on.
            trailRen.enabled = false;
            // The trail fades to transparent at its tail.
            trailRen.endColor = Color.clear;

            // Set current state to waiting to begin with
            SetCurrentState(BallStates.WAITING);
        }

        /// <summary>
        /// Runs every physics step; the ordering below means effects are cleaned up before the
        /// collider and bounds checks run.
        /// </summary>
        protected virtual void FixedUpdate()
        {
            // Make sure the ball is at the apex of its jump, if it's not
            // the ball will remain on the HITUP state
            if(physCtrl.CurrentVelocity.y < 0)
            {
                // HITUP lasts only while the ball rises; the first negative y velocity switches it
                // to FALLING.
                if(currentState == BallStates.HITUP)
                {
                    // Only HITUP becomes FALLING; spiked and set states keep their state while
                    // descending.
                    SetCurrentState(BallStates.FALLING);
                }
            }

            // Update the shadow's position
            if (shadow != null)
            {
                // Only the shadow's x and z track the ball; its y stays where it was spawned.
                shadow.transform.position = new Vector3(transform.position.x, shadow.transform.position.y, transform.position.z);
                // Alpha is the ratio of shadow height to ball height, clamped to 0.75..1. For
                // example, a shadow at -8.5 under a ball at 4 gives 2.125, clamped to 1; a ball at
                // -17 gives 0.5, clamped to 0.75.
                shadow.GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, Mathf.Clamp(Mathf.Abs(shadow.transform.position.y / transform.position.y), 0.75f, 1));
            }

            // If the ball is in view, set inPlay to true
            if(Camera.main.WorldToViewportPoint(transform.position).x > 0.05f)
            {
                // Both bounds are required, so the ball counts as in play only between 5% and 95%
                // of the viewport width.
                if (Camera.main.WorldToViewportPoint(transform.position).x < 0.95f)
                {
                    // inPlay is never reset in this class, so the flag latches.
                    inPlay = true;
                }
            }

            // If the ball is charged and not in play,
            // slow down the ball's gravity
            if(currentState != BallStates.WAITING && currentState != BallStates.SCORED) // This prevents player 1, and charged balls, from serving perfect balls 100% of the time
            {
                // Gravity changes only outside WAITING and SCORED, because WAITING deliberately
                // keeps gravity at zero for the serve.
                if (ballCharged)
                {
                    // Comparing against the default makes the switch to 0.55 happen once rather
                    // than every step.
                    if (physCtrl.CurrentGravityMultiplier == physCtrl.DefaultGravityMultiplier)
                    {
                        // A charged ball falls at 0.55 of normal gravity, which gives the player
                        // time to reach it for a flaming spike.
                        physCtrl.SetGravityMultiplier(0.55f);
                    }
                }
                else
                {
                    // After the charge is spent, gravity goes back to the default once.
                    if (physCtrl.CurrentGravityMultiplier != physCtrl.DefaultGravityMultiplier)
                    {
                        physCtrl.SetGravityMultiplier(physCtrl.DefaultGravityMultiplier);
                    }

                    // Destroy ball aura if the ball is not charged
                    if (ballAura != null)
                    {
                        // The aura is also destroyed directly by spikes, sets, stuns and scoring;
                        // this catches every other way ballCharged ends.
                        Destroy(ballAura);
                    }
                }
            }
            
            // Only spiked states move the line's start, so the line runs from the moving ball to
            // the fixed predicted impact point.
            if (lineRen.enabled)
            {
                switch (currentState)
                {
                    case BallStates.SPIKED:
                    case BallStates.FSPIKED:
                        lineRen.SetPosition(0, transform.position);
                        break;
                    default:
                        break;
                }
            }

            // Destroy flames after scoring
            if (hasScored)
            {
                // After a score these effects are destroyed on every step.
                Destroy(ballFlames);
                Destroy(ballAura);
                Destroy(shadow);
            }

            // Once scored or faulted, ScoreBall has disabled the collider and this toggle must not
            // turn it back on.
            if(!hasScored && !ballFault)
            {
                // The collider is enabled only while the ball is horizontally inside the viewport
                // (0..1).
                if(Camera.main.WorldToViewportPoint(transform.position).x < 0 || Camera.main.WorldToViewportPoint(transform.position).x > 1)
                {
                    GetComponent<Collider2D>().enabled = false;
                }
                else
                {
                    GetComponent<Collider2D>().enabled = true;
                }
            }

            // Keep track of if the ball is outside of the bounds when it's in play
            if (inPlay)
            {
                // Any one of the four screenBounds limits being crossed counts as out, but only
                // after inPlay has latched.
                if (Camera.main.WorldToViewportPoint(transform.position).x < screenBounds.x ||
                   Camera.main.WorldToViewportPoint(transform.position).x > screenBounds.y ||
                   Camera.main.WorldToViewportPoint(transform.position).y < screenBounds.z ||
                   Camera.main.WorldToViewportPoint(transform.position).y > screenBounds.w)
                {
                    // The no-hit overload plays no surface sound and never sets ballFault.
                    BallOutOfBounds();
                }
            }

            // If it's in waiting state, check to see if the player is directly above the balls
            // if they are, apply an upward velocity
            if(currentState == BallStates.WAITING)
            {
                // Casts one unit straight down from the ball's center against the controller's
                // collision mask.
                RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.down, 1, raycastCont.collMask);
                if(hit && hit.transform.GetComponent<PlayerSpike>())
                {
                    // A spiker under a waiting ball serves it through the spike logic, never as a
                    // half spike; this is why ProcessCollisions skips spiker hits in WAITING.
                    ApplySpikerVelocity(hit, false);
                }
            }
        }
        #endregion

        #region Script Functions
        /// <summary>
        /// The collision flags are cleared on every call, so below, above, left and right describe
        /// only this step's scan.
        /// </summary>
        public override void Move(Vector2 _deltaMov, bool onPlatform = false)
        {
            raycastCont.UpdateRaycastOrigins();
            raycastCont.collisionsInfo.Reset();
            raycastCont.collisionsInfo.oldDeltaMovement = _deltaMov;

            if (_deltaMov.x != 0)
            {
                // facingDir keeps its last value when the step has no horizontal movement;
                // CollisionScan uses it as a fallback direction.
                raycastCont.collisionsInfo.facingDir = (int)Mathf.Sign(_deltaMov.x);
            }

            // A scored ball is frozen in place.
            if (!hasScored)
            {
                // The ball translates first, and CollisionScan then reacts to what touches it at
                // the new position.
                transform.Translate(_deltaMov);

                if (inPlay)
                {
                    // No scanning happens before inPlay latches, so an off-screen or just-served
                    // ball cannot collide.
                    CollisionScan(ref _deltaMov);
                }
            }
        }

        /// <summary>
        /// Sweeps downward, then upward, then horizontally, storing at most the first new hit of
        /// each sweep. Only hitStorage[0] is processed, so a downward hit always takes priority
        /// over upward and side hits.
        /// </summary>
        protected virtual void CollisionScan(ref Vector2 _deltaMov)
        {
            float rayDistance = 0.0f;
            raycastCont.UpdateRaycastOrigins();

            // Vertical
            float directionY = -1;
            // Vertical rays reach the step's y movement plus four skin widths.
            rayDistance = Mathf.Abs(_deltaMov.y) + raycastCont.SkinWidth * 4;

            // Hits are recorded in sweep order; Contains compares whole RaycastHit2D values, so a
            // ray that repeats an earlier hit ends that sweep.
            List<RaycastHit2D> hitStorage = new List<RaycastHit2D>();

            // Going Down
            for (int i = 0; i < raycastCont.VRayCount; i++)
            {
                // directionY is -1 in this loop, so rays always start at the bottom-left corner.
                Vector2 rayOrigin = (directionY == -1) ? raycastCont.raycastOrigins.bottomLeft : raycastCont.raycastOrigins.topLeft;
                // Origins step right by the ray spacing and are shifted by the step's x movement.
                rayOrigin += Vector2.right * (raycastCont.VRaySpacing * i + _deltaMov.x);
                RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.up * directionY, rayDistance, raycastCont.collMask);
                Debug.DrawRay(rayOrigin, Vector2.up * rayDistance, Color.red);
                if (hit)
                {
                    if (!hitStorage.Contains(hit))
                    {
                        // The allowed y movement shrinks to the hit distance less the skin.
                        _deltaMov.y = (hit.distance - raycastCont.SkinWidth) * directionY;
                        rayDistance = hit.distance;
                        raycastCont.collisionsInfo.below = true;
                        hitStorage.Add(hit);
                        // The downward sweep stops at its first hit.
                        break;
                    }
                    else
                    {
                        Debug.Log("Hit already");
                        break;
                    }
                }
            }

            // The upward sweep reuses rayDistance from the downward sweep, so a downward hit also
            // shortens the upward rays.
            directionY = 1;
            // Going Up
            for (int i = 0; i < raycastCont.VRayCount; i++)
            {
                Vector2 rayOrigin = (directionY == -1) ? raycastCont.raycastOrigins.bottomLeft : raycastCont.raycastOrigins.topLeft;
                rayOrigin += Vector2.right * (raycastCont.VRaySpacing * i + _deltaMov.x);
                RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.up * directionY, rayDistance, raycastCont.collMask);
                Debug.DrawRay(rayOrigin, Vector2.up * rayDistance, Color.red);
                if (hit)
                {
                    if (!hitStorage.Contains(hit))
                    {
                        // Unlike the downward sweep, this loop continues after a hit; each later
                        // ray is limited to the last hit distance, so it can only record a nearer
                        // surface.
                        _deltaMov.y = (hit.distance - raycastCont.SkinWidth) * directionY;
                        rayDistance = hit.distance;
                        raycastCont.collisionsInfo.above = true;
                        hitStorage.Add(hit);
                    }
                    else
                    {
                        Debug.Log("Hit already");
                        break;
                    }
                }
            }

            // With no horizontal movement, the sweep looks in the last facing direction.
            float directionX = _deltaMov.x != 0 ? Mathf.Sign(_deltaMov.x) : raycastCont.collisionsInfo.facingDir;
            // Multiplying by a sign of ±1 leaves this at |dx| plus two skin widths.
            rayDistance = Mathf.Abs(_deltaMov.x * directionX) + raycastCont.SkinWidth * 2;

            // Very small moves probe exactly one skin width. For example, with a skin of 0.015 and
            // dx of 0.01, the ray is 0.015 long instead of 0.04.
            if(Mathf.Abs(_deltaMov.x) < raycastCont.SkinWidth)
            {
                rayDistance = raycastCont.SkinWidth;
            }

            for (int i = 0; i < raycastCont.HRayCount; i++)
            {
                // Rays start at the bottom corner on the side of travel and step upward by
                // HRaySpacing.
                Vector2 rayOrigin = (directionX == -1) ? raycastCont.raycastOrigins.bottomLeft : raycastCont.raycastOrigins.bottomRight;
                rayOrigin += Vector2.up * (raycastCont.HRaySpacing * i);
                RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.right * directionX, rayDistance, raycastCont.collMask);
                Debug.DrawRay(rayOrigin, Vector2.right * rayDistance, Color.yellow);
                if (hit)
                {
                    if (!hitStorage.Contains(hit))
                    {
                        // Same clamping as the vertical sweeps; the left and right flags record
                        // the side that was struck.
                        _deltaMov.x = (hit.distance - raycastCont.SkinWidth) * directionX;
                        rayDistance = hit.distance;
                        raycastCont.collisionsInfo.left = (directionX == -1);
                        raycastCont.collisionsInfo.right = (directionX == 1);
                        hitStorage.Add(hit);
                        break;
                    }
                    else
                    {
                        Debug.Log("Hit already");
                        break;
                    }
                }
            }

            // From list of hits, process the closest one
            if (hitStorage.Count > 0)
            {
                // Only one collision is resolved per step, the earliest stored.
                ProcessCollisions(hitStorage[0]);
            }
        }

        /// <summary>
        /// Dispatches on the hit collider in priority order: PlayerState body, enabled PlayerSpike,
        /// Net tag or layer 11, then layer 12. Any other collider is ignored.
        /// </summary>
        protected void ProcessCollisions(RaycastHit2D currentHit)
        {
            // If the line renderer is visible,
            // set it to invisible, this is done for the first
            // visible hit
            if (lineRen.enabled)
            {
                // Any contact starts fading the prediction line; the line stays enabled during the
                // fade, so later hits can call this again.
                ClearPredictInfo();
            }

            if (currentHit.collider.GetComponent<PlayerState>())
            {
                // The trail appears from the first body contact.
                trailRen.enabled = true;
                // A downward-facing normal means the ball struck the underside of the player.
                if (currentHit.normal.y < 0)
                {
                    if (physCtrl.CurrentVelocity.y > 0)
                    {
                        // In that case a rising ball is turned downward with a y velocity of -1.
                        physCtrl.SetYVel(-1);
                    }
                }
                // Use normal to determine whether the headbump blocks the player
                // or not
                else if (currentHit.normal.y >= 0)
                {
                    // The default case covers every state except FSPIKED, PSET and DEFLECTED.
                    switch (currentState)
                    {
                        default:
                            // Making contact when the ball is traveling upwards
                            // or on the hitup state, applies a weak bodybump on the ball
                            if (currentHit.collider.GetComponent<PlayerState>().currentState != PlayerStates.SLIDING &&
                                currentHit.collider.GetComponent<PlayerState>().previousState != PlayerStates.SLIDING)
                            {
                                // A sliding player, whether sliding now or in the previous state,
                                // charges the ball instead of bumping it.
                                ApplyHeadbumpVelocity(currentHit);
                            }
                            else
                            {
                                // When the player is sliding, if the ball is charged,
                                // players lose a block, but only if the angle matches
                                if (!ballCharged)
                                {
                                    // A slide charges an uncharged ball; a charged ball gets a
                                    // normal headbump instead, so it cannot be charged twice.
                                    ChargeBall(currentHit.transform);
                                }
                                else
                                {
                                    ApplyHeadbumpVelocity(currentHit);
                                }
                            }
                            break;
                        // These states carry CurrentStunValue, and contact with them stuns the
                        // player unless the player is sliding.
                        case BallStates.FSPIKED:
                        case BallStates.PSET:
                        case BallStates.DEFLECTED:
                            // Making contact when the ball is falling on the FSPIKED state
                            // players will get stunned straight away, no matter what their current state is
                            switch (currentHit.collider.GetComponent<PlayerState>().currentState)
                            {
                                default:
                                    Stun(currentHit);
                                    break;
                                case PlayerStates.SLIDING:
                                    if (!ballCharged)
                                    {
                                        ChargeBall(currentHit.transform);
                                    }
                                    else
                                    {
                                        ApplyHeadbumpVelocity(currentHit);
                                    }
                                    break;
                                // A jump that follows a slide still counts as a slide for
                                // charging.
                                case PlayerStates.JUMPING:
                                    // If the player is jumping but last one was sliding, charge the ball
                                    // otherwise, stun it.
                                    if (currentHit.collider.GetComponent<PlayerState>().previousState == PlayerStates.SLIDING)
                                    {
                                        if (!ballCharged)
                                        {
                                            ChargeBall(currentHit.transform);
                                        }
                                        else
                                        {
                                            ApplyHeadbumpVelocity(currentHit);
                                        }
                                    }
                                    else
                                    {
                                        Stun(currentHit);
                                    }
                                    break;
                            }
                            break;
                    }
                }
            }
            else if (currentHit.collider.GetComponent<PlayerSpike>() && currentHit.collider.GetComponent<PlayerSpike>().enabled)
            {
                // The trail is enabled even in WAITING, although the hit is ignored there.
                trailRen.enabled = true;
                if(currentState != BallStates.WAITING)
                {
                    // halfSpike is true while the parent player's "Set" button is held, which
                    // halves the spike's x speed.
                    ApplySpikerVelocity(currentHit, currentHit.collider.GetComponentInParent<PlayerState>().thisPlayer.GetButton("Set"));
                }
            }
            // Net logic
            else if (currentHit.transform.tag == "Net" || currentHit.transform.gameObject.layer == 11)
            {
                // The net reverses the ball's horizontal direction at a fixed speed of 4 and pops
                // it up at 30. For example, vx 12 becomes -4; vx 0 also becomes -4 because
                // Mathf.Sign(0) is 1.
                Debug.DrawLine(transform.position, currentHit.normal, Color.white, 5.0f);
                // The trail is hidden after a net or wall rebound.
                trailRen.enabled = false;
                physCtrl.SetVelocity(-Mathf.Sign(physCtrl.CurrentVelocity.x) * 4, 30);
                AudioManager.instance.PlaySFX("BallNetWallHit");
                // HITUP also resets the ball's layer to 10.
                SetCurrentState(BallStates.HITUP);
            }
            // Ball Bounds logic
            else if (currentHit.transform.gameObject.layer == 12)
            {
                // To prevent errors, the ball only scores if it's in play
                if (Camera.main.WorldToViewportPoint(transform.position).x > 0 && Camera.main.WorldToViewportPoint(transform.position).x < 1)
                {
                    // The surface counts as a landing only while the ball is horizontally inside
                    // the viewport.
                    ScoreBall(currentHit);
                }
                else
                {
                    // A landing off-screen is treated as out rather than a point.
                    BallOutOfBounds(currentHit);
                }
            }
        }

        /// <summary>
        /// Stuns the struck player, removes the charge and pops the ball back up as HITUP.
        /// </summary>
        protected virtual void Stun(RaycastHit2D currentHit)
        {
            // The trail returns to default width directly, because the state change below does not
            // pass through the flaming-state exit when coming from a non-flaming state.
            trailRen.startWidth = defaultTrailRenWidth;
            // Layer 10 and the refreshed mask return the ball to normal collisions; HITUP sets the
            // same layer again.
            gameObject.layer = 10;
            raycastCont.UpdateRaycastCollisionMask();
            ballCharged = false;
            currentHit.transform.GetComponent<PlayerState>().SetCurrentState(PlayerStates.STUNNED);
            AudioManager.instance.PlaySFX("BallPlayerHit");
            // The player is knocked at 20 in the ball's x direction and carried with the ball's
            // current y velocity.
            currentHit.transform.GetComponent<PlayerPhysicsObject>().SetVelocity(20 * Mathf.Sign(physCtrl.CurrentVelocity.x), physCtrl.CurrentVelocity.y);
            SetCurrentState(BallStates.HITUP);

            // If the ball is hit while the player is inside a wall, move the ball according to their facing direction
            if (raycastCont.collisionsInfo.below || raycastCont.collisionsInfo.left || raycastCont.collisionsInfo.right)
            {
                // This uses the ball's own collision flags from the scan. The ball goes 4 opposite
                // the player's facing and up at 45 × 1.25 = 56.25.
                physCtrl.SetVelocity(new Vector2(4 * -currentHit.transform.GetComponent<RaycastController>().collisionsInfo.facingDir, ballBodyHitVelY * 1.25f));
            }
        }

        /// <summary>
        /// Callers in this class invoke it only when ballCharged is false, so at most one aura
        /// exists at a time.
        /// </summary>
        public virtual void ChargeBall(Transform targetTransform)
        {
            // The trail takes the color of the first SpriteRenderer in the player's children.
            trailRen.startColor = targetTransform.GetComponentInChildren<SpriteRenderer>().color;
            // The charge pops the ball up at 45, moving 2 units in the player's facing direction.
            physCtrl.SetVelocity(new Vector2(2 * targetTransform.GetComponent<RaycastController>().collisionsInfo.facingDir, ballBodyHitVelY));
            GetComponent<AfterimageScript>().enabled = true;
            AudioManager.instance.PlaySFX("FSpikeReady");

            // The aura is a child of the ball, so it follows the ball without per-step updates and
            // is removed with it.
            ballAura = new GameObject();
            ballAura.transform.SetParent(transform, false);
            ballAura.transform.localPosition = Vector3.zero;
            // The aura scale pulses between 1.25 and 1.75 every 0.1 seconds, indefinitely.
            ballAura.transform.localScale = Vector3.one * 1.25f;
            ballAura.AddComponent<SpriteRenderer>();
            ballAura.GetComponent<SpriteRenderer>().sprite = GetComponent<SpriteRenderer>().sprite;
            ballAura.GetComponent<SpriteRenderer>().color = new Color(1, 0, 0, 0.95f);
            ballAura.GetComponent<SpriteRenderer>().sortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
            // The aura draws one sorting step behind the ball.
            ballAura.GetComponent<SpriteRenderer>().sortingOrder = GetComponent<SpriteRenderer>().sortingOrder - 1;
            ballAura.transform.DOScale(Vector3.one * 1.75f, 0.1f).SetLoops(-1, LoopType.Yoyo);
            ballCharged = true;
            // The charge flag is set before HITUP, so FixedUpdate lowers gravity on the next step.
            SetCurrentState(BallStates.HITUP);

            // Clear out ball flames
            Destroy(ballFlames);
            AudioManager.instance.PlaySFX("BallPlayerHit");
        }

        /// <summary>
        /// Body bump from a player. A repeat bump by the same player keeps the ball's current
        /// layer; a new player resets it to layer 10.
        /// </summary>
        protected virtual void ApplyHeadbumpVelocity(RaycastHit2D currentHit)
        {
            PhysicsObject_Raycast playerObj = currentHit.transform.GetComponent<PhysicsObject_Raycast>();
            trailRen.startColor = currentHit.transform.GetComponentInChildren<SpriteRenderer>().color;

            // Ignore more headbumps from their same players
            if (lastHitID != currentHit.transform.GetComponent<PlayerState>().playerID)
            {
                gameObject.layer = 10;
                // The mask must be refreshed after every layer change, otherwise the next raycasts
                // use the old layer's mask.
                raycastCont.UpdateRaycastCollisionMask();
            }

            // Play set animation if the player was jumping and the headbump was from the player
            if (raycastCont.collisionsInfo.below)
            {
                // A downward contact means the ball landed on the player, so the child named
                // "Spiker" plays its Set animation.
                currentHit.transform.Find("Spiker").GetComponent<Animator>().Play("Set");
            }

            // Lift the ball a bit, to prevent wall fuckery
            transform.position = new Vector3(transform.position.x, transform.position.y + 1, transform.position.z);

            // If the ball is traveling up or coming down, this is for resolving
            // opposite x collisions when on the walls
            if (currentState != BallStates.WAITING)
            {
                // If the ball is hit while the player is inside a wall, move the ball according to their facing direction
                if (raycastCont.collisionsInfo.below || raycastCont.collisionsInfo.left || raycastCont.collisionsInfo.right)
                {
                    // x is the sign of the player's facing plus half the player's x speed, and y
                    // is always 45. For example, facing -1 with player vx 6 gives -1 + 3 = 2.
                    // Outside WAITING, the velocity changes only when the ball's scan reported
                    // below, left or right contact.
                    physCtrl.SetVelocity(1 * Mathf.Sign(currentHit.transform.GetComponent<RaycastController>().collisionsInfo.facingDir) + playerObj.CurrentVelocity.x / 2, ballBodyHitVelY);
                    // Only this wall or floor branch costs fatigue, half of BodyBumpFatigue.
                    currentHit.transform.GetComponent<PlayerState>().AddFatigue(BodyBumpFatigue / 2);
                }
            }
            else
            {
                // In WAITING the same bump velocity applies without fatigue.
                physCtrl.SetVelocity(1 * Mathf.Sign(currentHit.transform.GetComponent<RaycastController>().collisionsInfo.facingDir) + playerObj.CurrentVelocity.x / 2, ballBodyHitVelY);
            }

            if (GetComponent<AfterimageScript>().enabled)
            {
                // A bump ends the afterimage that spikes, sets and charges turn on.
                GetComponent<AfterimageScript>().enabled = false;
            }
            AudioManager.instance.PlaySFX("BallPlayerHit");
            // The hitter is recorded after the layer check, so that check compared against the
            // previous hitter.
            lastHitID = currentHit.transform.GetComponent<PlayerState>().playerID;

            // Apply hit up state at the end
            SetCurrentState(BallStates.HITUP);
        }

        /// <summary>
        /// Resolves a spiker hit into a set or a spike based on the player's state, then sets the
        /// ball's velocity once at the end.
        /// </summary>
        protected virtual void ApplySpikerVelocity(RaycastHit2D currentHit, bool halfSpike)
        {
            trailRen.startColor = currentHit.transform.GetComponent<SpriteRenderer>().color;
            PlayerSpike currSpike = currentHit.transform.GetComponent<PlayerSpike>();
            // The spike collider is disabled so that a single swing cannot hit the ball again.
            currSpike.GetComponent<Collider2D>().enabled = false;
            PlayerState currentHitPlayerState = currentHit.transform.GetComponentInParent<PlayerState>();

            // Clear shit
            if (ballFlames != null)
            {
                // Old flames are cleared before a new spike or set can create fresh ones.
                Destroy(ballFlames);
            }

            // Set variables into the component
            lastHitID = currSpike.PlayerID;
            Vector2 appliedVelocity = Vector2.zero;
            // An unflipped spiker sprite sends the ball right (+1), and a flipped one sends it
            // left (-1).
            int currDir = (currSpike.GetComponent<SpriteRenderer>().flipX == false) ? 1 : -1;

            // Spam checks
            switch (currentHitPlayerState.currentState)
            {
                case PlayerStates.SETTING:
                    lineRen.enabled = false;
                    currentHit.transform.GetComponent<Animator>().Play("Set");

                    switch (currentState)
                    {
                        default:
                            // A charged set doubles x and halves y. For example, setVelocity (10,
                            // 40) with dir -1 becomes (-20, 20).
                            appliedVelocity.x = currSpike.setVelocity.x * currDir * (ballCharged ? 2 : 1);
                            appliedVelocity.y = currSpike.setVelocity.y / (ballCharged ? 2 : 1);

                            // Apply effects depending on the charged state of the ball
                            if (ballCharged)
                            {
                                if (!GameObject.FindGameObjectWithTag("EffectsCamera").GetComponent<CameraShake>().IsShaking)
                                {
                                    GameObject.FindGameObjectWithTag("EffectsCamera").GetComponent<CameraShake>().StartShake(true);
                                }
                                AudioManager.instance.PlaySFX("BallSpike");

                                ballCharged = false;
                                if (ballAura != null)
                                {
                                    Destroy(ballAura);
                                }

                                // Spiker layer 13 moves the ball to 16 and 14 moves it to 15; any
                                // other layer leaves the ball's layer unchanged.
                                switch (currentHit.transform.gameObject.layer)
                                {
                                    case (int)PlayerState.PlayerLayers.P1Layer:
                                        gameObject.layer = 16;
                                        break;
                                    case (int)PlayerState.PlayerLayers.P2Layer:
                                        gameObject.layer = 15;
                                        break;
                                    default:
                                        break;
                                }
                                raycastCont.UpdateRaycastCollisionMask();

                                // Add ball flanes
                                ballFlames = Instantiate(Resources.Load("Prefabs/Game Objects/VolleyballFlames") as GameObject, transform.position, Quaternion.identity);
                                ballFlames.name = "Flames";
                                ballFlames.GetComponent<SpriteRenderer>().color = currentHit.transform.GetComponent<SpriteRenderer>().color;
                                ballFlames.GetComponent<SpriteRenderer>().sortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
                                ballFlames.GetComponent<SpriteRenderer>().sortingOrder = GetComponent<SpriteRenderer>().sortingOrder - 1;
                                float angle = Mathf.Atan2(appliedVelocity.y, appliedVelocity.x) * Mathf.Rad2Deg;
                                // The flames rotate to point along the set. For example, (-20, 20)
                                // gives atan2 of 135 degrees.
                                ballFlames.transform.rotation = Quaternion.Euler(Vector3.forward * angle);

                                CurrentStunValue = currSpike.spikePower;
                                // A charged set becomes PSET, which stuns like a flaming spike; an
                                // uncharged set is a plain HITUP.
                                SetCurrentState(BallStates.PSET);
                            }
                            else
                            {
                                SetCurrentState(BallStates.HITUP);
                            }
                            break;
                        case BallStates.SPIKED:
                        case BallStates.FSPIKED:
                            // Setting an incoming spike sends it back reversed with y divided by
                            // 1.5. For example, a last spike of (20, -30) returns as (-20, 20).
                            appliedVelocity.x = -lastSpikeVelocity.x;
                            appliedVelocity.y = -lastSpikeVelocity.y / 1.5f;

                            // Apply effects depending on the charged state of the ball
                            switch (currentHit.transform.gameObject.layer)
                            {
                                case (int)PlayerState.PlayerLayers.P1Layer:
                                    gameObject.layer = 16;
                                    break;
                                case (int)PlayerState.PlayerLayers.P2Layer:
                                    gameObject.layer = 15;
                                    break;
                                default:
                                    break;
                            }
                            raycastCont.UpdateRaycastCollisionMask();

                            ballCharged = false;

                            // Deflections carry more stun than the original spike: ×1.25 from
                            // SPIKED and ×1.5 from FSPIKED.
                            CurrentStunValue = currSpike.spikePower * ((currentState == BallStates.SPIKED) ? 1.25f : 1.5f);
                            SetCurrentState(BallStates.DEFLECTED);
                            break;
                    }

                    AudioManager.instance.PlaySFX("BallSetHit");
                    GetComponent<AfterimageScript>().enabled = true;
                    MakeSpikeParticles(currentHit);
                    break;
                case PlayerStates.SPIKING:
                case PlayerStates.AIRSPIKING:
                    // A half spike halves only the horizontal speed.
                    appliedVelocity.x = currSpike.spikeVelocity.x * currDir * ((halfSpike == true) ? 0.5f : 1);
                    appliedVelocity.y = currSpike.spikeVelocity.y;
                    // Stored so that a later set can reverse it.
                    lastSpikeVelocity = appliedVelocity;
                    // The prediction ray is unbounded along the spike direction; if it hits
                    // nothing, the line is left untouched.
                    RaycastHit2D spikeHit = Physics2D.Raycast(transform.position, appliedVelocity, Mathf.Infinity, raycastCont.collMask);

                    if (spikeHit.collider != null)
                    {
                        lineRen.enabled = true;

                        // Set the predicted spike positions
                        Vector3[] positions = new Vector3[2];
                        positions[0] = transform.position;
                        positions[1] = spikeHit.point;
                        lineRen.SetPositions(positions);

                        lineRen.startColor = currSpike.GetComponent<SpriteRenderer>().color;
                        lineRen.endColor = Color.white;
                    }
                    GetComponent<AfterimageScript>().enabled = true;
                    AudioManager.instance.PlaySFX("BallSpike");

                    // Apply effects depending on the charged state of the ball
                    switch (currentHit.transform.gameObject.layer)
                    {
                        case (int)PlayerState.PlayerLayers.P1Layer:
                            gameObject.layer = 16;
                            break;
                        case (int)PlayerState.PlayerLayers.P2Layer:
                            gameObject.layer = 15;
                            break;
                        default:
                            break;
                    }
                    raycastCont.UpdateRaycastCollisionMask();

                    // A charged spike becomes FSPIKED with flames and stun; otherwise it is a
                    // plain SPIKED.
                    if (ballCharged)
                    {
                        ballCharged = false;
                        if (ballAura != null)
                        {
                            Destroy(ballAura);
                        }

                        SetCurrentState(BallStates.FSPIKED);

                        CurrentStunValue = currSpike.spikePower;

                        // Add ball flanes
                        ballFlames = Instantiate(Resources.Load("Prefabs/Game Objects/VolleyballFlames") as GameObject, transform.position, Quaternion.identity);
                        ballFlames.name = "Flames";
                        ballFlames.GetComponent<SpriteRenderer>().color = currentHit.transform.GetComponent<SpriteRenderer>().color;
                        ballFlames.GetComponent<SpriteRenderer>().sortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
                        ballFlames.GetComponent<SpriteRenderer>().sortingOrder = GetComponent<SpriteRenderer>().sortingOrder - 1;
                        float angle = Mathf.Atan2(appliedVelocity.y, appliedVelocity.x) * Mathf.Rad2Deg;
                        ballFlames.transform.rotation = Quaternion.Euler(Vector3.forward * angle);

                        MakeSpikeParticles(currentHit);
                    }
                    else
                    {
                        MakeSpikeParticles(currentHit);
                        SetCurrentState(BallStates.SPIKED);
                    }

                    // Shakes the effects camera only if one exists and is not already shaking.
                    if (GameObject.FindGameObjectWithTag("EffectsCamera") && !GameObject.FindGameObjectWithTag("EffectsCamera").GetComponent<CameraShake>().IsShaking)
                    {
                        GameObject.FindGameObjectWithTag("EffectsCamera").GetComponent<CameraShake>().StartShake(true);
                    }
                    break;
            }
            // For any other player state, appliedVelocity stays zero and the ball stops, although
            // lastHitID has already changed and the spike collider is already disabled.
            physCtrl.SetVelocity(appliedVelocity);
        }

        /// <summary>
        /// Ends the rally on a valid landing: freezes the ball, reports the point once and fades
        /// the ball out.
        /// </summary>
        private void ScoreBall(RaycastHit2D currentHit)
        {
            if (GetComponentInChildren<SlowdownScript>().isSlowedDown)
            {
                GetComponentInChildren<SlowdownScript>().ForceStopSlowdown();
            }

            // Zero gravity and zero velocity hold the ball where it landed.
            physCtrl.SetGravityMultiplier(0);
            physCtrl.SetVelocity(Vector2.zero);

            // Destroy slowdown area upon hitting ground
            Destroy(transform.Find("SlowdownRange").gameObject);

            trailRen.endColor = Color.clear;
            // hasScored makes the report happen once even if several landing hits arrive.
            if (!hasScored)
            {
                // Without a GameManager, nothing is reported and hasScored stays false.
                if (GameManager.Instance != null)
                {
                    hasScored = true;

                    // Play hit sound based off the surface
                    if (currentHit.transform.gameObject.layer == 12)
                    {
                        // FSPIKED and SPIKED landings play the hard sound; every other state plays
                        // the soft one.
                        AudioManager.instance.PlaySFX("BallGroundHit_" + ((currentState == BallStates.FSPIKED || currentState == BallStates.SPIKED) ? "Hard" : "Soft"));
                    }
                    else if (currentHit.transform.tag == "Net")
                    {
                        AudioManager.instance.PlaySFX("BallGroundHit_" + ((currentState == BallStates.FSPIKED || currentState == BallStates.SPIKED) ? "Hard" : "Soft"));
                    }

                    // Stop ball if it scored from a fault
                    if (lastHitID == -1)
                    {
                        // A landing that no player touched is flagged as a fault.
                        ballFault = true;
                    }

                    // Prevent future checks after the first detection of a collision in the last position
                    GetComponent<Collider2D>().enabled = false;
                    if (ballAura != null)
                    {
                        Destroy(ballAura);
                    }
                    GameManager.Instance.ScoreBall();
                    // The GameManager is told before the state change, so it sees the ball still
                    // in its landing state.
                    SetCurrentState(BallStates.SCORED);

                    // Dramatic fade for ball
                    GetComponent<SpriteRenderer>().DOFade(0, 0.5f);
                }
            }
        }
        /// <summary>
        /// Triggered by FixedUpdate when the ball crosses screenBounds. It sets ballOut even if the
        /// ball has already scored, but reports to the GameManager only once.
        /// </summary>
        private void BallOutOfBounds()
        {
            ballOut = true;

            if (GetComponentInChildren<SlowdownScript>().isSlowedDown)
            {
                GetComponentInChildren<SlowdownScript>().ForceStopSlowdown();
            }

            // Ball is out of bounds if it's completely outside the camera's view before it lands on the floor or net
            physCtrl.SetGravityMultiplier(0);
            physCtrl.SetVelocity(Vector2.zero);
            trailRen.endColor = Color.clear;
            if (!hasScored)
            {
                if (GameManager.Instance != null)
                {
                    hasScored = true;
                    // Prevent future checks after the first detection of a collision in the last position
                    GetComponent<Collider2D>().enabled = false;
                    if (ballAura != null)
                    {
                        Destroy(ballAura);
                    }
                    GameManager.Instance.BallOutOfBounds();
                    SetCurrentState(BallStates.OUTOFBOUNDS);

                    // Dramatic fade for ball
                    GetComponent<SpriteRenderer>().DOFade(0, 0.5f);
                }
            }
        }
        /// <summary>
        /// Landing variant used when a layer 12 hit happens outside the viewport; it adds the
        /// surface sound and the fault check to the plain out-of-bounds path.
        /// </summary>
        private void BallOutOfBounds(RaycastHit2D currentHit)
        {
            ballOut = true;

            if (GetComponentInChildren<SlowdownScript>().isSlowedDown)
            {
                GetComponentInChildren<SlowdownScript>().ForceStopSlowdown();
            }

            // Ball is out of bounds if it's completely outside the camera's view before it lands on the floor or net
            physCtrl.SetGravityMultiplier(0);
            physCtrl.SetVelocity(Vector2.zero);
            trailRen.endColor = Color.clear;
            if (!hasScored)
            {
                if (GameManager.Instance != null)
                {
                    hasScored = true;

                    // Play hit sound based off the surface
                    if (currentHit.transform.gameObject.layer == 12)
                    {
                        AudioManager.instance.PlaySFX("BallGroundHit_" + ((currentState == BallStates.FSPIKED || currentState == BallStates.SPIKED) ? "Hard" : "Soft"));
                    }
                    else if (currentHit.transform.tag == "Net")
                    {
                        AudioManager.instance.PlaySFX("BallGroundHit_" + ((currentState == BallStates.FSPIKED || currentState == BallStates.SPIKED) ? "Hard" : "Soft"));
                    }

                    // Stop ball if it scored from a fault
                    if (lastHitID == -1)
                    {
                        ballFault = true;
                    }

                    // Prevent future checks after the first detection of a collision in the last position
                    GetComponent<Collider2D>().enabled = false;
                    if (ballAura != null)
                    {
                        Destroy(ballAura);
                    }
                    GameManager.Instance.BallOutOfBounds();
                    SetCurrentState(BallStates.OUTOFBOUNDS);

                    // Dramatic fade for ball
                    GetComponent<SpriteRenderer>().DOFade(0, 0.5f);
                }
            }
        }

        /// <summary>
        /// Does nothing when the state is unchanged. Otherwise it records the previous state, runs
        /// exit effects for the old state, then entry effects for the new one.
        /// </summary>
        public void SetCurrentState(BallStates newState)
        {
            if(currentState != newState)
            {
                // Assign last state
                previousState = currentState;

                // Assign new state
                currentState = newState;

                // Behavior depending on previous state
                switch (previousState)
                {
                    case BallStates.WAITING:
                        // Leaving WAITING restores normal gravity, which WAITING had set to zero.
                        physCtrl.SetGravityMultiplier(physCtrl.DefaultGravityMultiplier);

                        // Disable the last serve for one side
                        foreach(ServeLineScript script in GameObject.FindObjectsOfType<ServeLineScript>())
                        {
                            // Only serve lines whose ID matches LastServedSide are deactivated.
                            if (script.ID == LastServedSide)
                            {
                                script.Deactivate();
                            }
                        }

                        // Reset game timer
                        GameManager.Instance.StopGameClock(false);
                        break;
                    case BallStates.FSPIKED:
                    case BallStates.PSET:
                    case BallStates.DEFLECTED:
                        // Destroy ball flames
                        Destroy(ballFlames);
                        // The trail returns to default width when leaving a flaming state.
                        trailRen.startWidth = defaultTrailRenWidth;
                        break;
                    default:
                        break;
                }

                // Behavior depending on current state
                switch (currentState)
                {
                    case BallStates.WAITING:
                        // A waiting ball hangs motionless until it is served.
                        physCtrl.SetGravityMultiplier(0);
                        physCtrl.SetVelocity(Vector2.zero);
                        break;
                    case BallStates.HITUP:
                        animator.Play("HitUp");

                        // Every HITUP returns the ball to layer 10 and refreshes the mask.
                        gameObject.layer = 10;
                        raycastCont.UpdateRaycastCollisionMask();
                        break;
                    case BallStates.FSPIKED:
                    case BallStates.PSET:
                    case BallStates.DEFLECTED:
                        // Because the exit step has just restored the default, moving between
                        // flaming states keeps the width at twice the default. For example, 0.3
                        // becomes 0.6, not 1.2.
                        trailRen.startWidth *= 2;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Tweens both line colors to clear over 0.5 seconds and disables the line only when the
        /// tween completes.
        /// </summary>
        public void ClearPredictInfo()
        {
            // While the fade runs the line stays enabled, so FixedUpdate keeps moving its start
            // point during spiked states.
            lineRen.DOColor(new Color2(lineRen.startColor, lineRen.endColor), new Color2(Color.clear, Color.clear), 0.5f).OnComplete(() => { lineRen.enabled = false; });
        }

        /// <summary>
        /// The particle burst takes its color from the hit object's own SpriteRenderer and fades to
        /// clear over its lifetime.
        /// </summary>
        private void MakeSpikeParticles(RaycastHit2D currentHit)
        {
            // Set particle color
            GameObject particles = Instantiate(Resources.Load("Prefabs/Game Objects/SpikeParticles") as GameObject, new Vector3(transform.position.x, transform.position.y, -5.5f), Quaternion.identity);
            particles.name = "SpikeParticles";
            var particlesMain = particles.GetComponent<ParticleSystem>().main;
            var particlesCOL = particles.GetComponent<ParticleSystem>().colorOverLifetime;
            particlesMain.startColor = new ParticleSystem.MinMaxGradient(currentHit.transform.GetComponent<SpriteRenderer>().color);
            particlesCOL.color = new ParticleSystem.MinMaxGradient(currentHit.transform.GetComponent<SpriteRenderer>().color, Color.clear);
            // The burst is destroyed 0.1 seconds after the system's duration.
            Destroy(particles, particles.GetComponent<ParticleSystem>().main.duration + 0.1f);
        }

        private void OnDestroy()
        {
            // The shadow and flames are not children of the ball, so they must be destroyed
            // explicitly; the aura is a child and goes with the ball.
            Destroy(shadow);
            Destroy(ballFlames);
        }
        #endregion
    }
}
