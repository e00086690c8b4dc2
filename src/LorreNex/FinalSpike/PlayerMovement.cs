/*
 * Drives the player's horizontal and jump velocity from its state and a Rewired player's buttons.
 * InitId must run first to bind the id to a controller and a starting facing. After that, each
 * FixedUpdate outside pause reads PlayerInput's vector, picks a handler for the current state,
 * applies the jump start and jump cut rules, and then runs the handler. Handlers set velocity on
 * the physics component and change state. A slide is a timed burst; pressing jump more than 0.1 s
 * into it gives a higher jump with a sideways push, which AerialMovement keeps adding while the
 * previous state is SLIDING.
 */
using UnityEngine;
using DG.Tweening;

namespace LorreNex.FinalSpike {
    [RequireComponent(typeof(PlayerState))]
    [RequireComponent(typeof(PhysicsObject_Raycast))]
    [RequireComponent(typeof(RaycastController))]
    public class PlayerMovement : MonoBehaviour {

        public Rewired.Player ThisPlayer {
            get { return thisPlayer; }
        }


        [Header("Config")]
        public int playerID;
        public float movementSpeed;
        public float jumpHeight;
        public float slideSpeed;
        /// <summary>
        /// Slide duration in seconds, compared against slideTimer.
        /// </summary>
        private float slideLength = 0.3f;

        [Header("Debug")]
        [SerializeField]
        private bool init;

        private delegate void StateUpdate();
        /// <summary>
        /// Set by ComputeVelocity and kept across steps. A state that picks no new handler, such as
        /// IDLE while not grounded, reruns the previous one.
        /// </summary>
        private StateUpdate stateUpdate;
        private Rewired.Player thisPlayer;
        private PlayerState playerStateCtrl;
        private PhysicsObject_Raycast physCtrl;
        private RaycastController raycastCont;
        /// <summary>
        /// Gates FixedUpdate, so nothing moves until an InitId overload has run.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// Set by a slide jump; it stops Slide from reapplying velocity and advancing its timer,
        /// and GroundedMovement clears it.
        /// </summary>
        private bool cancelSlide;
        private float slideTimer;
        private float currentSlideVelocity;
        private Vector2 stickInput;
        private GameObject slideParticlePrefab;

        private void Awake() {
            DOTween.Init();
            slideParticlePrefab = Resources.Load("Prefabs/Game Objects/SlideParticles") as GameObject;
            if(init) {
                InitId(0);
            }
        }

        /// <summary>
        /// Initializes the player with an id.
        /// </summary>
        /// <param name="id">The player's id</param>
        public void InitId(int id) {
            playerID = id;

            playerStateCtrl = GetComponent<PlayerState>();
            physCtrl = GetComponent<PhysicsObject_Raycast>();
            raycastCont = GetComponent<RaycastController>();

            // Ids other than 0 and 1 leave thisPlayer unassigned and facing unchanged, yet still
            // mark the object initialized.
            switch(playerID) {
                case 0:
                    raycastCont.collisionsInfo.facingDir = 1;
                    thisPlayer = ControllerManager.player1;
                    break;
                case 1:
                    raycastCont.collisionsInfo.facingDir = -1;
                    thisPlayer = ControllerManager.player2;
                    break;
            }

            initialized = true;
        }

        /// <summary>
        /// Initializes the player with an id and new values for common movement variables.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="newMov"></param>
        /// <param name="newJmp"></param>
        /// <param name="newSlide"></param>
        public void InitId(int id, float newMov, float newJmp, float newSlide) {
            playerID = id;

            playerStateCtrl = GetComponent<PlayerState>();
            physCtrl = GetComponent<PhysicsObject_Raycast>();
            raycastCont = GetComponent<RaycastController>();

            movementSpeed = newMov;
            jumpHeight = newJmp;
            slideSpeed = newSlide;

            switch(playerID) {
                case 0:
                    raycastCont.collisionsInfo.facingDir = 1;
                    thisPlayer = ControllerManager.player1;
                    break;
                case 1:
                    raycastCont.collisionsInfo.facingDir = -1;
                    thisPlayer = ControllerManager.player2;
                    break;
            }

            initialized = true;
        }


        // Update is called once per frame
        protected virtual void FixedUpdate() {
            if(initialized && !PauseManager.IsPaused) {
                stickInput = GetComponent<PlayerInput>().playerInputVector;
                ComputeVelocity();
            }
        }

        /// <summary>
        /// Handles player movement per player state.
        /// </summary>
        protected virtual void ComputeVelocity() {
            // IDLE, RUNNING and SPIKING only switch to the grounded handler when grounded;
            // otherwise the last handler stays.
            switch(playerStateCtrl.currentState) {
                case PlayerStates.IDLE:
                case PlayerStates.RUNNING:
                case PlayerStates.SPIKING:
                    if(playerStateCtrl.isGrounded) { stateUpdate = GroundedMovement; }
                    break;
                case PlayerStates.CROUCHING:
                    stateUpdate = Crouching;
                    break;
                case PlayerStates.JUMPING:
                case PlayerStates.FALLING:
                case PlayerStates.AIRSPIKING:
                    stateUpdate = AerialMovement;
                    break;
                case PlayerStates.SLIDING:
                    stateUpdate = Slide;
                    break;
                case PlayerStates.STUNNED:
                case PlayerStates.WIN:
                case PlayerStates.LOSE:
                    stateUpdate = null;
                    break;
                case PlayerStates.SETTING:
                    // SETTING goes grounded only when on the ground with crouch released and not
                    // coming from CROUCHING, and goes aerial when airborne. In any other case the
                    // handler is unchanged.
                    if(playerStateCtrl.isGrounded && !thisPlayer.GetButton("Crouch") && playerStateCtrl.previousState != PlayerStates.CROUCHING) {
                        stateUpdate = GroundedMovement;
                    } else if(!playerStateCtrl.isGrounded) {
                        stateUpdate = AerialMovement;
                    }
                    break;
            }

            // Uses the held state, so keeping jump down jumps again as soon as the player lands in
            // IDLE or RUNNING. Holding crouch blocks this, leaving crouch with jump to the slide.
            if(thisPlayer.GetButton("Jump") && !thisPlayer.GetButton("Crouch") && GetComponent<RaycastController>().collisionsInfo.below) {
                switch(playerStateCtrl.currentState) {
                    case PlayerStates.IDLE:
                    case PlayerStates.RUNNING:
                        StartJump();
                        break;
                }
            }

            // A slide jump needs a fresh press, more than 0.1 s of slide, and ground contact.
            // StartJump still sees SLIDING here, so it performs the higher jump.
            if(thisPlayer.GetButtonDown("Jump") && slideTimer > 0.1f && GetComponent<RaycastController>().collisionsInfo.below && playerStateCtrl.currentState == PlayerStates.SLIDING) {
                cancelSlide = true;
                StartJump();
            }

            // Releasing jump while rising halves vertical velocity, for example 8 to 4, which
            // gives a shorter jump.
            if(thisPlayer.GetButtonUp("Jump") && playerStateCtrl.currentState == PlayerStates.JUMPING) {
                GetComponent<PhysicsObject_Raycast>().SetYVel(GetComponent<PhysicsObject_Raycast>().GetYVel() * 0.5f);
            }

            // The handler was chosen before the jump checks above. A jump from IDLE therefore
            // still runs GroundedMovement in that step, with below already cleared by StartJump.
            if(stateUpdate != null) { stateUpdate(); }
        } // END ComputeVelocity //

        /// <summary>
        /// Moves the object Left or Right while in contact with the ground.
        /// </summary>
        private void GroundedMovement() {
            // Clears the flag left by a slide jump once the player is back on the grounded
            // handler.
            if(cancelSlide) { cancelSlide = false; }

            // Movement //
            float xVel = stickInput.x * movementSpeed;
            physCtrl.SetXVel(xVel);

            if(playerStateCtrl.currentState == PlayerStates.AIRSPIKING) {
                playerStateCtrl.SetCurrentState(PlayerStates.IDLE);
            }

            // Checks if hitting the ground // 
            if(raycastCont.collisionsInfo.below) {
                switch(playerStateCtrl.currentState) {
                    case PlayerStates.IDLE:
                    case PlayerStates.RUNNING:
                        if(physCtrl.CurrentVelocity.x != 0) {
                            playerStateCtrl.SetCurrentState(PlayerStates.RUNNING);
                        } else {
                            playerStateCtrl.SetCurrentState(PlayerStates.IDLE);
                        }
                        break;
                }
            }

            // Crouching is only entered from IDLE or RUNNING and zeroes all velocity first.
            if(thisPlayer.GetButton("Crouch")) {
                switch(playerStateCtrl.currentState) {
                    case PlayerStates.IDLE:
                    case PlayerStates.RUNNING:
                        physCtrl.SetVelocity(Vector2.zero);
                        playerStateCtrl.SetCurrentState(PlayerStates.CROUCHING);
                        break;
                }
            }

            if(thisPlayer.GetButton("Crouch") && thisPlayer.GetButtonDown("Jump")) { StartSlide(); }
        } // END GroundedMovement //

        /// <summary>
        /// While crouching, cancels velocity. If player holds and releases crouch button when the player crouches instead, the player returns to idle.
        /// </summary>
        private void Crouching() {
            if(thisPlayer.GetButtonDown("Jump")) { StartSlide(); }

            if(!thisPlayer.GetButton("Crouch")) { playerStateCtrl.SetCurrentState(PlayerStates.IDLE); }
        } // END Crouching //

        /// <summary>
        /// Moves the object Left or Right while in the air. Added extra velocity if recently started a slide and jumped.
        /// </summary>
        private void AerialMovement() {
            float xVel = stickInput.x * movementSpeed;
            // While the previous state is SLIDING, 5 in the facing direction is added on each
            // step. Stick 0 with facing -1 gives -5.
            physCtrl.SetXVel(xVel + ((playerStateCtrl.previousState != PlayerStates.SLIDING) ? 0 : (5 * raycastCont.collisionsInfo.facingDir)));

            // Fast falling logic //
            if(thisPlayer.GetButtonDown("Crouch") && playerStateCtrl.currentState != PlayerStates.FASTFALLING) {
                playerStateCtrl.SetCurrentState(PlayerStates.FASTFALLING);
            }

            // Checks if player is falling or is landing on a surface during a jump or is not suppose to be in the air // 
            if(physCtrl.CurrentVelocity.y < 0 && playerStateCtrl.currentState == PlayerStates.JUMPING) {
                playerStateCtrl.SetCurrentState(PlayerStates.FALLING);
            } else if((physCtrl.CurrentVelocity.y <= -0.1f) && raycastCont.collisionsInfo.below && playerStateCtrl.isGrounded) {
                switch(playerStateCtrl.currentState) {
                    case PlayerStates.JUMPING:
                    case PlayerStates.FALLING:
                    case PlayerStates.FASTFALLING:
                    case PlayerStates.AIRSPIKING:
                        playerStateCtrl.SetCurrentState(PlayerStates.IDLE);
                        break;
                }
            }

        } // END AerialMovement //

        /// <summary>
        /// Start a jump based on the current state.
        /// </summary>
        private void StartJump() {
            // Clearing below stops later checks in the same step, such as the slide-jump test,
            // from seeing ground and jumping twice.
            raycastCont.collisionsInfo.below = false;

            switch(playerStateCtrl.currentState) {
                case PlayerStates.SLIDING:
                    GetComponentInChildren<AfterimageScript>().enabled = true;
                    AudioManager.instance.PlaySFX("SuperJump");
                    // A slide jump sets both axes: 5 in the facing direction and 1.15 × jumpHeight
                    // upward, so a height of 10 gives 11.5.
                    physCtrl.SetVelocity(new Vector2(5f * raycastCont.collisionsInfo.facingDir, jumpHeight * 1.15f));
                    break;
                default:
                    AudioManager.instance.PlaySFX("Jump");
                    physCtrl.SetYVel(jumpHeight);
                    break;
            }

            playerStateCtrl.SetCurrentState(PlayerStates.JUMPING);
        } // END StartJump //

        /// <summary>
        /// Start a slide.
        /// </summary>
        private void StartSlide() {
            slideTimer = 0;
            // Slide velocity is fixed from facing at the start; slideSpeed 12 with facing -1 gives
            // -12.
            currentSlideVelocity = slideSpeed * raycastCont.collisionsInfo.facingDir;
            physCtrl.SetXVel(currentSlideVelocity);

            // The y angle of ±90 mirrors the particles to match facing.
            Quaternion particleRot = Quaternion.Euler(-180, 90 * raycastCont.collisionsInfo.facingDir, -90);
            GameObject slideParticle = Instantiate(slideParticlePrefab, transform.position, particleRot);
            // Removed just after the particle system's main duration.
            Destroy(slideParticle, slideParticle.GetComponent<ParticleSystem>().main.duration + 0.1f);

            GetComponentInChildren<AfterimageScript>().enabled = true;

            AudioManager.instance.PlaySFX("GroundSlide");

            playerStateCtrl.SetCurrentState(PlayerStates.SLIDING);
        }

        /// <summary>
        /// Handles continued sliding.
        /// </summary>
        private void Slide() {
            // Velocity is reapplied every step, so the slide holds its speed until it ends. Inside
            // FixedUpdate, deltaTime is the fixed step: at 0.02 s, a 0.3 s slide lasts 15 steps.
            if(!cancelSlide) {
                physCtrl.SetXVel(currentSlideVelocity);
                slideTimer += Time.deltaTime;
            }

            // While cancelSlide is set the timer is frozen, so this only ends a slide that had
            // already reached its length.
            if(slideTimer >= slideLength) { EndSlide(); }
        }

        /// <summary>
        /// Ends a slide.
        /// </summary>
        private void EndSlide() {
            // Both axes are zeroed, vertical included.
            physCtrl.SetVelocity(Vector2.zero);
            GetComponentInChildren<AfterimageScript>().enabled = false;

            if(raycastCont.collisionsInfo.below && playerStateCtrl.isGrounded) {
                if(thisPlayer.GetButton("Crouch")) {
                    playerStateCtrl.SetCurrentState(PlayerStates.CROUCHING);
                } else {
                    playerStateCtrl.SetCurrentState(PlayerStates.IDLE);
                }
            } else {
                playerStateCtrl.SetCurrentState(PlayerStates.FALLING);
            }
        }
    }
}
