/*
 * Holds one player's state machine, fatigue and stun. Init must be called first: it wires
 * components and the controller, and puts the player and its direct children on a per-player
 * physics layer. Other components call SetCurrentState. It first runs exit effects for the old
 * state, such as landing sounds, particles and restoring input. It then runs entry effects for the
 * new one, which move the Spiker hand, play animations and adjust gravity and velocity. Update
 * forces WIN or LOSE at game end, ends stuns, starts the repeating fatigue decay and shows or
 * hides the stamina bar, which reads NormalizedFatigue. Entering STUNNED adds fatigue and sets how
 * long the stun lasts.
 */
using DG.Tweening;
using Rewired;
using UnityEngine;

namespace LorreNex.FinalSpike
{
    [RequireComponent(typeof(RaycastController))]
    [RequireComponent(typeof(PhysicsObject_Raycast))]
    [RequireComponent(typeof(PlayerInput))]
    public class PlayerState : MonoBehaviour
    {
        /// <summary>
        /// Interval in seconds between fatigue decay ticks, shared by every player because it is
        /// static.
        /// </summary>
        static public float fatigueReductRate = 1.5f;

        private PhysicsObject_Raycast physCtrl;

        [Header("Config")]
        public int playerID;
        public float fatigueReduction;
        public float stunRate;
        
        public enum PlayerLayers
        {
            P1Layer = 13,
            P2Layer = 14
        }

        private GameObject spiker;
        private Animator animCtrl;
        /// <summary>
        /// Upper bound for currentFatigue. AddFatigue and ReduceFatigue both clamp to it.
        /// </summary>
        private float maxFatigue = 4f;
        private PlayerStaminaBar staminaBarRef;
        private BoxCollider2D coll2D;
        private float endStunTime;

        public RaycastController raycastCont { get; private set; }
        
        public float currentFatigue { get; private set; }
        public float MaxFatigue { get { return maxFatigue; } }
        /// <summary>
        /// Fraction of the maximum fatigue, from 0 to 1, for example 2 / 4 = 0.5. It drives both
        /// the stamina bar and the stun formula.
        /// </summary>
        public float NormalizedFatigue { get { return currentFatigue / maxFatigue; } }
        public string playerName { get; protected set; }
        public Player thisPlayer { get; protected set; }
        public PlayerStates currentState { get; protected set; }
        public PlayerStates previousState { get; protected set; }
        public Color defaultColor { get; protected set; }
        public float lastSlideTime { get; protected set; }
        public bool isGrounded;

        private void Awake()
        {
            DOTween.Init();
            // Found in Awake so that SetCurrentState can reach the hand even before Init runs.
            spiker = transform.FindAnyChild<PlayerSpike>("Spiker").gameObject;
        }

        public void Init(int id, Color color, string name)
        {
            raycastCont = GetComponent<RaycastController>();
            physCtrl = GetComponent<PhysicsObject_Raycast>();
            animCtrl = GetComponentInChildren<Animator>();

            currentFatigue = 0f;
            staminaBarRef = transform.Find("Canvas").GetComponentInChildren<PlayerStaminaBar>();
            coll2D = GetComponent<BoxCollider2D>();

            playerID = id;
            // Reads Rewired's player list directly by ID. ID 0 maps to the first player.
            thisPlayer = ReInput.players.Players[playerID];
            defaultColor = color;
            playerName = name;

            switch(playerID)
            {
                case 0:
                    gameObject.layer = (int)PlayerLayers.P1Layer;
                    break;
                case 1:
                    gameObject.layer = (int)PlayerLayers.P2Layer;
                    break;
                default:
                    break;
            }
            // Only direct children get the layer, while deeper descendants keep their own.
            foreach(Transform child in transform)
            { 
                child.gameObject.layer = gameObject.layer;
            }
        }

        private void Update()
        {
            if (GameManager.Instance && GameManager.Instance.CurrentGameState == GameStates.GAMEEND)
            {
                // The state checks make the switch to WIN or LOSE happen only once, instead of
                // re-entering every frame.
                if(GameManager.Instance.WinningTeam == playerID && currentState != PlayerStates.WIN)
                {
                    SetCurrentState(PlayerStates.WIN);
                }
                else if(GameManager.Instance.WinningTeam != playerID && currentState != PlayerStates.LOSE)
                {
                    SetCurrentState(PlayerStates.LOSE);
                }
            }

            if (!PauseManager.IsPaused)
            {
                //if stunned, check whether the stun has run out
                if (currentState == PlayerStates.STUNNED && GameManager.Instance.CurrentGameTime <= endStunTime)
                {
                    EndStun();
                }

                //if fatigued
                if (currentFatigue > 0f)
                {
                    //if fatigue not visible, show
                    if (!staminaBarRef.staminaBarVisible)
                    {
                        staminaBarRef.ShowStaminaBar();
                    }

                    //if not reducing fatigue, start
                    if (!IsInvoking("ReduceFatigue"))
                    {
                        InvokeRepeating("ReduceFatigue", fatigueReductRate, fatigueReductRate);
                    }
                }

                //if not fatigued
                else if (currentFatigue <= 0f)
                {
                    // Runs on every unpaused frame while fatigue is zero, not just once.
                    staminaBarRef.HideStaminaBar();
                }
            }

            foreach (Transform child in transform)
            {
                if (child.GetComponent<SpriteRenderer>())
                {
                    // During slides and swings the sprites keep the facing they started with, so a
                    // swing does not flip halfway through.
                    switch (currentState)
                    {
                        case PlayerStates.SLIDING:
                        case PlayerStates.SETTING:
                        case PlayerStates.SPIKING:
                        case PlayerStates.AIRSPIKING:
                            break;
                        default:
                            // Mathf.Sign returns 1 for 0, so a facingDir of 0 counts as facing
                            // right.
                            child.GetComponent<SpriteRenderer>().flipX = Mathf.Sign(raycastCont.collisionsInfo.facingDir) == -1f;
                            break;
                    }
                }
            }
        }

        private void FixedUpdate()
        {

        }

        public void SetCurrentState(PlayerStates newState)
        {
            // Asking for the current state does nothing, so the entry effects never repeat.
            if (newState != currentState)
            {
                //leaving states
                {
                    // previousState is recorded before any effect runs, so the exit switch below
                    // sees the state being left.
                    previousState = currentState;
                    currentState = newState;

                    switch (previousState)
                    {
                        case PlayerStates.RUNNING:
                            spiker.GetComponent<Animator>().applyRootMotion = true;
                            spiker.GetComponent<Animator>().Play("Idle");
                            break;
                        case PlayerStates.FALLING:
                            PlayStepSound();
                            break;
                        // Leaving a fast fall counts as a hard landing. It turns off the
                        // afterimage, then plays a slide sound and a short camera shake, and
                        // spawns sand particles at z -5.5.
                        case PlayerStates.FASTFALLING:

                            GetComponentInChildren<AfterimageScript>().enabled = false;

                            AudioManager.instance.PlaySFX("GroundSlide");
                            GameObject.Find("EffectsCamera").GetComponent<CameraShake>().StartShake(0.05f, false);

                            GameObject sandParticle = Instantiate(
                            Resources.Load("Prefabs/Game Objects/SandParticles") as GameObject,
                            new Vector3(transform.position.x, transform.position.y, -5.5f),
                            Quaternion.Euler(-90, 0, 0));
                            sandParticle.name = "SandParticles";
                            // The particle object is destroyed 0.1 seconds after its main
                            // duration.
                            Destroy(sandParticle, sandParticle.GetComponent<ParticleSystem>().main.duration + 0.1f);
                            PlayStepSound();
                            break;
                        case PlayerStates.STUNNED:
                            GetComponent<PlayerInput>().SetIgnoreXInput(false);
                            break;
                        default:
                            break;
                    }
                }

                //entering states
                switch (currentState)
                {
                    case PlayerStates.IDLE:
                        spiker.GetComponent<PlayerSpike>().ChangePos(Vector3.up * 3f);
                        animCtrl.Play("Idle");
                        // Root motion is switched off while the hand snaps to Idle and back on
                        // afterwards. This keeps the hand at the position ChangePos just set.
                        spiker.GetComponent<Animator>().applyRootMotion = false;
                        spiker.GetComponent<Animator>().Play("Idle");
                        spiker.GetComponent<Animator>().applyRootMotion = true;

                        GetComponentInChildren<AfterimageScript>().enabled = false;
                        physCtrl.SetGravityMultiplier(physCtrl.DefaultGravityMultiplier);
                        break;
                    case PlayerStates.JUMPING:
                        animCtrl.SetTrigger("Jump");
                        spiker.GetComponent<PlayerSpike>().ChangePos(Vector3.up * 4f);
                        isGrounded = false;
                        break;
                    case PlayerStates.FALLING:

                        break;
                    case PlayerStates.RUNNING:
                        if (animCtrl.HasState(0, Animator.StringToHash("Run")))
                        {
                            animCtrl.Play("Run");
                        }

                        if (spiker.GetComponent<Animator>().HasState(0, Animator.StringToHash("Run")))
                        {
                            spiker.GetComponent<Animator>().applyRootMotion = false;
                            spiker.GetComponent<Animator>().Play("Run");
                        }
                        break;
                    case PlayerStates.SETTING:
                        // Only an airborne set slows the fall. For example, a Y velocity of -8
                        // becomes -2, and gravity drops to 0.6.
                        if (!isGrounded)
                        {
                            physCtrl.SetYVel(physCtrl.CurrentVelocity.y / 4f);
                            physCtrl.SetGravityMultiplier(0.6f);
                        }
                        break;
                    case PlayerStates.AIRSPIKING:
                        // An air spike always damps the vertical speed the same way, whatever
                        // isGrounded says.
                        physCtrl.SetYVel(physCtrl.CurrentVelocity.y / 4f);
                        physCtrl.SetGravityMultiplier(0.6f);
                        break;
                    case PlayerStates.FASTFALLING:
                        // A fast fall replaces any velocity with a straight drop at -50 and
                        // cancels horizontal movement.
                        physCtrl.SetVelocity(0f, -50f);
                        GetComponentInChildren<AfterimageScript>().enabled = true;
                        animCtrl.Play("Falling");
                        break;
                    case PlayerStates.CROUCHING:
                        spiker.GetComponent<PlayerSpike>().ChangePos(Vector3.up * 2f);
                        physCtrl.SetXVel(0f);
                        animCtrl.Play("Crouching");
                        spiker.GetComponent<Animator>().applyRootMotion = false;
                        spiker.GetComponent<Animator>().Play("Idle");
                        spiker.GetComponent<Animator>().applyRootMotion = true;
                        break;
                    case PlayerStates.SLIDING:
                        spiker.GetComponent<PlayerSpike>().ChangePos(Vector3.up * 0f);
                        animCtrl.Play("Slide");
                        break;
                    case PlayerStates.STUNNED:
                        // A heavily fatigued player takes the whole stunRate off the stun value,
                        // while others take only three quarters of it. For example, with a stun
                        // value of 2, stunRate 1 and fatigue 1 of 4 (0.25), the player gains 2 -
                        // 0.75 = 1.25 and reaches 2.25.
                        if (NormalizedFatigue > 0.5f)
                        {
                            AddFatigue(BallScript.CurrentStunValue - stunRate);
                        }
                        else
                        {
                            AddFatigue(BallScript.CurrentStunValue - (stunRate * 0.75f));
                        }

                        GetComponent<PlayerInput>().SetIgnoreXInput(true);

                        // Disabling the hand component stops its Update, so no spike or set can
                        // start while stunned.
                        GetComponentInChildren<PlayerSpike>().enabled = false;

                        foreach (SpriteRenderer child in GetComponentsInChildren<SpriteRenderer>())
                        {
                            child.DOColor(Color.white, 0f);
                        }

                        // Uses the fatigue after the addition above, so a more tired player stays
                        // stunned longer.
                        endStunTime = GameManager.Instance.CurrentGameTime - currentFatigue;
                        break;
                    case PlayerStates.WIN:
                        physCtrl.SetVelocity(Vector2.zero);
                        animCtrl.Play("Win");
                        break;
                    case PlayerStates.LOSE:
                        physCtrl.SetVelocity(Vector2.zero);
                        animCtrl.Play("Lose");
                        break;
                    default:
                        break;
                }
            }
        }

        private void EndStun()
        {
            foreach (SpriteRenderer child in GetComponentsInChildren<SpriteRenderer>())
            {
                child.DOColor(defaultColor, 0f);
            }

            GetComponent<PlayerMovement>().enabled = true;
            GetComponentInChildren<PlayerSpike>().enabled = true;

            // The state only changes if the player is still stunned. When ResetFatigue calls this
            // in another state, it just restores colours and components.
            if (currentState == PlayerStates.STUNNED)
            {
                if (raycastCont.collisionsInfo.below && isGrounded)
                {
                    SetCurrentState(PlayerStates.IDLE);
                }
                else
                {
                    SetCurrentState(PlayerStates.FALLING);
                }
            }
        }

        /// <summary>
        /// Negative values lower fatigue. The result always stays between 0 and maxFatigue, so 3.5
        /// + 1 gives 4.
        /// </summary>
        public void AddFatigue(float valueToAdd)
        {
            currentFatigue += valueToAdd;
            currentFatigue = Mathf.Clamp(currentFatigue, 0f, maxFatigue);
        }

        public void ResetFatigue()
        {
            currentFatigue = 0f;
            staminaBarRef.HideStaminaBar();
            CancelInvoke("ReduceFatigue");
            // Ending the stun here also re-enables movement and the hand.
            EndStun();
        }

        public void PlayStepSound()
        {
            int maxSound = LevelManager.instance.footstepSounds.Count;
            // The integer Random.Range excludes its upper bound, so any index can be picked. The
            // list needs at least one entry.
            AudioManager.instance.PlaySFX(LevelManager.instance.footstepSounds[Random.Range(0, maxSound)].name, 0.5f);
        }

        /// <summary>
        /// Each tick removes fatigueReduction. When fatigue reaches zero the bar hides and the
        /// repetition stops itself, and Update starts it again when fatigue rises.
        /// </summary>
        private void ReduceFatigue()
        {
            currentFatigue -= fatigueReduction;
            currentFatigue = Mathf.Clamp(currentFatigue, 0f, maxFatigue);

            if (currentFatigue <= 0f)
            {
                staminaBarRef.HideStaminaBar();
                CancelInvoke("ReduceFatigue");
            }
        }
    }
}
