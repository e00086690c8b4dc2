/*
 * Drives one player's hand, which swings to spike or set the ball, from that player's controller.
 * PlayerState calls Init, which links the hand to its parent's state, raycast and physics
 * components and picks the controller. Update turns Spike and Set button presses into DOTween
 * rotations. Each rotation ends in ReturnPos, which swings the hand back to zero. EndSpike then
 * hands the player a new state. Throughout, the hand's Collider2D and trail switch on during a
 * swing and off again through ActivateSpike, DeactivateSpike and EndSpike.
 */
using UnityEngine;
using Rewired;
using DG.Tweening;
using LorreNex.FinalSpike;

namespace LorreNex.FinalSpike
{
    public class PlayerSpike : MonoBehaviour
    {
        /// <summary>
        /// Copied from the parent PlayerState in Init. It chooses which controller this hand reads.
        /// </summary>
        private int playerID;

        [Header("Config")]
        public float spikePower;
        public float spikeSwingSpeed;
        public float spikeResetSpeed;
        public float stunTime;
        /// <summary>
        /// Fraction of spikeSwingSpeed that a set waits before its hitbox turns on. For example, a
        /// swing speed of 0.2 gives a delay of 0.2 × 0.25 = 0.05 seconds.
        /// </summary>
        public float spikeActivateTime = 0.25f;
        public Vector2 setVelocity;
        public Vector2 spikeVelocity;

        private TrailRenderer trail;
        private Collider2D coll2D;
        private Player thisPlayer;
        private PlayerState playerStateCtrl;
        private RaycastController parentRaycastCont;
        private PhysicsObject_Raycast physCtrl;

        /// <summary>
        /// Set to true when a spike's hitbox is switched off for the return swing, and cleared when
        /// the swing fully ends. It is therefore true while the hand travels back.
        /// </summary>
        private bool handSwingUp;

        public Animator animCtrl { get; protected set; }
        public RaycastController ParentRaycastCont { get { return this.parentRaycastCont; } }
        public int PlayerID { get { return this.playerID; } }
        public bool HandActive { get { return this.coll2D.enabled; } }
        public bool HandSwingUp { get { return this.handSwingUp; } }

        private void Awake()
        {
            DOTween.Init();
        }

        /// <summary>
        /// Must run before the first Update, because Update reads thisPlayer and playerStateCtrl.
        /// The arguments overwrite any values set in the Inspector.
        /// </summary>
        public void Init(float spikePwr, float swingSpd, float resetSpd, float stunTm, 
            float setX, float setY, float spikeX, float spikeY)
        {
            playerStateCtrl = GetComponentInParent<PlayerState>();
            parentRaycastCont = playerStateCtrl.GetComponent<RaycastController>();
            animCtrl = GetComponent<Animator>();
            trail = GetComponentInChildren<TrailRenderer>();
            physCtrl = playerStateCtrl.GetComponent<PhysicsObject_Raycast>();
            coll2D = GetComponent<Collider2D>();

            playerID = playerStateCtrl.playerID;
            // The hitbox starts disabled, so the hand cannot touch the ball until a swing
            // activates it.
            coll2D.enabled = false;

            // Any ID other than 0 or 1 leaves thisPlayer unassigned.
            switch(playerID)
            {
                case 0:
                    thisPlayer = ControllerManager.player1;
                    break;
                case 1:
                    thisPlayer = ControllerManager.player2;
                    break;
                default:
                    break;
            }

            spikePower = spikePwr;
            spikeSwingSpeed = swingSpd;
            spikeResetSpeed = resetSpd;
            stunTime = stunTm;
            setVelocity.x = setX;
            setVelocity.y = setY;
            spikeVelocity.x = spikeX;
            spikeVelocity.y = spikeY;

            // The trail uses the player's colour at half opacity, with the same colour at both
            // ends.
            Color newTrailCol = playerStateCtrl.defaultColor;
            newTrailCol.a = 0.5f;
            trail.startColor = newTrailCol;
            trail.endColor = trail.startColor;
            trail.enabled = false;
        }

        private void Update()
        {
            // Button presses are ignored while paused, but the idle animation reset below still
            // runs.
            if (!PauseManager.IsPaused)
            {
                if (thisPlayer.GetButtonDown("Spike"))
                {
                    // A spike cannot start from CROUCHING. Set, below, does allow it.
                    switch (playerStateCtrl.currentState)
                    {
                        case PlayerStates.IDLE:
                        case PlayerStates.RUNNING:
                        case PlayerStates.JUMPING:
                        case PlayerStates.FALLING:
                        case PlayerStates.FASTFALLING:
                            Spike();
                            break;
                        default:
                            break;
                    }
                }
                if (thisPlayer.GetButtonDown("Set"))
                {
                    switch (playerStateCtrl.currentState)
                    {
                        case PlayerStates.IDLE:
                        case PlayerStates.CROUCHING:
                        case PlayerStates.RUNNING:
                        case PlayerStates.JUMPING:
                        case PlayerStates.FALLING:
                        case PlayerStates.FASTFALLING:
                            Set();
                            break;
                        default:
                            break;
                    }
                }
            }

            // While idle or crouching, the hand animation is forced back to Idle every frame.
            switch (playerStateCtrl.currentState)
            {
                case PlayerStates.IDLE:
                case PlayerStates.CROUCHING:
                    animCtrl.Play("Idle");
                    break;
                default:
                    break;
            }
        }

        public void Set()
        {
            Invoke("ActivateSpike", spikeSwingSpeed * spikeActivateTime);

            // The hand snaps behind the player first and then sweeps forward. With facingDir 1 it
            // goes from -180 to -45 degrees over twice the swing speed.
            transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -180f * parentRaycastCont.collisionsInfo.facingDir));
            playerStateCtrl.SetCurrentState(PlayerStates.SETTING);
            transform.DOLocalRotate(new Vector3(0f, 0f, -45f * parentRaycastCont.collisionsInfo.facingDir), (spikeSwingSpeed * 2f), RotateMode.Fast).OnComplete(() =>
            {
                ReturnPos(false);
            });

            AudioManager.instance.PlaySFX("SpikeSwing");
        }

        public void Spike()
        {
            animCtrl.Play("Idle");

            // From FASTFALLING the spike still swings, but the state stays unchanged.
            switch (playerStateCtrl.currentState)
            {
                case PlayerStates.IDLE:
                case PlayerStates.RUNNING:
                    playerStateCtrl.SetCurrentState(PlayerStates.SPIKING);
                    break;
                case PlayerStates.JUMPING:
                case PlayerStates.FALLING:
                    playerStateCtrl.SetCurrentState(PlayerStates.AIRSPIKING);
                    break;
                default:
                    break;
            }

            // Scheduled with no delay, so a spike's hitbox is live from the start of the swing,
            // unlike a set's.
            Invoke("ActivateSpike", 0f);

            // The swing ends at -90 × facingDir degrees, so facingDir -1 rotates the hand to +90.
            transform.DOLocalRotate((Vector3.forward * -90f) * parentRaycastCont.collisionsInfo.facingDir, spikeSwingSpeed, RotateMode.Fast).OnComplete(()=> 
            {
                ReturnPos(true);
            });

            AudioManager.instance.PlaySFX("SpikeSwing");
        }

        public void ForceEndSpike()
        {
            DeactivateSpike();
        }

        public void ChangePos(Vector3 newLocalPos)
        {
            transform.localPosition = newLocalPos;
        }

        /// <summary>
        /// Spike passes true, which turns the hitbox off before the hand returns. Set passes false,
        /// so its hitbox stays on until EndSpike, which runs only after the return rotation completes.
        /// </summary>
        private void ReturnPos(bool disableHand)
        {
            if (disableHand)
            {
                DeactivateSpike();
            }

            transform.DOLocalRotate(new Vector3(0f, 0f, 0f), spikeResetSpeed, RotateMode.Fast).OnComplete(() =>
            {
                EndSpike();
            });
        }

        /// <summary>
        /// Picks the follow-up state. On the ground it is CROUCHING if crouch is held, RUNNING if
        /// there is any X velocity, and otherwise IDLE. In the air it is always FALLING.
        /// </summary>
        private void EndSpike()
        {
            handSwingUp = false;

            coll2D.enabled = false;
            trail.enabled = false;
            //if grounded
            if (parentRaycastCont.collisionsInfo.below && playerStateCtrl.isGrounded)
            {
                //if holding crouch, remain crouched
                if (thisPlayer.GetButton("Crouch"))
                {
                    playerStateCtrl.SetCurrentState(PlayerStates.CROUCHING);
                }
                //else if moving on X axis, run
                else if (physCtrl.CurrentVelocity.x != 0f)
                {
                    playerStateCtrl.SetCurrentState(PlayerStates.RUNNING);
                }
                //otherwise, idle
                else
                {
                    playerStateCtrl.SetCurrentState(PlayerStates.IDLE);
                }
            }
            //if aerial, start falling
            else
            {
                playerStateCtrl.SetCurrentState(PlayerStates.FALLING);
            }
        }

        private void ActivateSpike()
        {
            coll2D.enabled = true;
            trail.enabled = true;
        }
        /// <summary>
        /// Turns the hitbox off but leaves the trail on, and EndSpike clears the trail later.
        /// </summary>
        private void DeactivateSpike()
        {
            handSwingUp = true;
            coll2D.enabled = false;
        }
    }
}
