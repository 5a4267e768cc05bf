/*
 * Runs a state machine for a group of chaser characters behind the player. SetState runs the exit
 * step of the current state and then the enter step of the new one. Each enter step records the
 * new state, and Update then runs that state's per-frame routine. MoveCloser advances INTRO to
 * READY to CHASE, and from CHASE it catches the player. A chase that runs out of time drops back
 * to READY. A catch walks the chasers to the target and switches to CINEMATIC once one of them is
 * close enough.
 */
using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;
using Random = UnityEngine.Random;

public enum ChaserState
{
    INTRO,
    READY,
    CHASE,
    CATCH,
    CINEMATIC
}

public class TailCharacter : MonoBehaviour
{
    /// <summary>
    /// The list index is passed to each animator as ChaserIndex. CinematicState also uses it to
    /// pick each chaser's facing angle.
    /// </summary>
    public List<ChaserCharacter> Beechez = new List<ChaserCharacter>();
    /// <summary>
    /// Assigning this directly skips the enter and exit steps. SetState is the path that runs them.
    /// </summary>
    public ChaserState _chaserState;

    public ChaserState currentState
    {
        get { return _chaserState; }
    }

    /// <summary>
    /// Seconds of CHASE left. Initialize and ChaseExit both refill it from the level config.
    /// </summary>
    public float currentChaseTimer;

    /// <summary>
    /// While this is true, Update skips CatchState. CatchExit sets it back to false.
    /// </summary>
    public bool caught = false;

    public Transform catchTarget;

    public string[] MoveCloserSounds = new[] { "girlsGetCloser1", "girlsGetCloser3", "girlsGetCloser4" };
    public string[] CatchPlayerSounds = new[] { "girlsCatch1", "girlsCatch5", "girlsCatch3", "girlsCatch4", "girlsCatch6" };

    /// <summary>
    /// Added to the catch target's position in CatchEnter, so the chase targets sit 0.2 units lower
    /// on z than the target.
    /// </summary>
    public Vector3 CatchOffset = new Vector3(0, 0f, -0.2f);

        private Vector3 v;
        public float readySpeed = 0.005f;
        /// <summary>
        /// Seconds of approach left in READY. ReadyEnter resets it to 1.
        /// </summary>
        float readyCounter = 1f;

        private void Awake()
        {
            // Saves each chaser's intro position and its chase target's starting local position.
            // DrawGirlsBack later restores that local position.
            for( int i = 0 ; i < Beechez.Count ; i ++ )
            {
                Beechez[i].ChaserAnimator.SetFloat("ChaserIndex", i);
                Beechez[i].ChaserAnimator.Play("IntroIdle");
                Beechez[i].IntroPos = Beechez[i].ChaserAnimator.transform.position;
                Beechez[i].TargetStartPos = Beechez[i].ChaseTarget.localPosition;
            }
        }
        
        private void Start ()
        {
            Initialize();
        }

        /// <summary>
        /// Can be called again to reset the group. IntroEnter sets INTRO directly, so no exit step
        /// of the previous state runs.
        /// </summary>
        public void Initialize ()
        {
            for( int i = 0 ; i < Beechez.Count ; i ++ )
            {
                Beechez[i].Init();
                Beechez[i].ChaserAnimator.SetFloat("ChaserIndex", i);
                Beechez[i].ChaserAnimator.Play("IntroIdle");
            }
            currentChaseTimer = GameManager.gameConfig.levelConfig.chaserChaseDuration;
            IntroEnter();
        }

        public void IntroAction ()
        {
            for( int i = 0 ; i < Beechez.Count ; i ++ )
            {
                Beechez[i].IntroAction();
            }
            Debug.Log(">>>>>>>>>>>>>>>>> Called Intro STATE");
        }

        // Transition between states
        public void SetState(ChaserState state)
        {
            // The exit step runs even when the new state equals the current one. For example,
            // SetState(READY) from CHASE calls ChaseExit, which refills the timer, and then
            // ReadyEnter.
            switch (_chaserState)
            {
                case ChaserState.INTRO:
                    IntroExit();
                    break;
                case ChaserState.READY:
                    ReadyExit();
                    break;
                case ChaserState.CHASE:
                    ChaseExit();
                    break;
                case ChaserState.CATCH:
                    CatchExit();
                    break;
                case ChaserState.CINEMATIC:
                    CinematicExit();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            switch (state)
            {
                case ChaserState.INTRO:
                    IntroEnter();
                    break;
                case ChaserState.READY:
                    ReadyEnter();
                    break;
                case ChaserState.CHASE:
                    ChaseEnter();
                    break;
                case ChaserState.CATCH:
                    CatchEnter();
                    break;
                case ChaserState.CINEMATIC:
                    CinematicEnter();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Each call moves the pursuers one step closer: INTRO goes to READY, READY goes to CHASE,
        /// and a call during CHASE catches the player. During CATCH and CINEMATIC the state stays
        /// the same, but the sound still plays. When close-in is disabled in the level config,
        /// nothing happens at all.
        /// </summary>
        public void MoveCloser()
        {
            if (GameManager.gameConfig.levelConfig.enableChaserCloseIn)
            {
                switch (_chaserState)
                {
                    case ChaserState.INTRO:
                        SetState(ChaserState.READY);
                        break;
                    case ChaserState.READY:
                        SetState(ChaserState.CHASE);
                        break;
                    case ChaserState.CHASE:
                        // Uses the player character's transform as the catch target.
                        CatchOnDeath();
                        break;
                    case ChaserState.CATCH:
                    case ChaserState.CINEMATIC:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            PlayRandomMoveCloserSound();
            }
        }

        // Update is called once per frame
        private void Update()
        {
            // A state change made inside a routine takes effect from the next frame's routine.
            switch (_chaserState)
            {
                case ChaserState.INTRO:
                    IntroState();
                    break;
                case ChaserState.READY:
                    ReadyState();
                    break;
                case ChaserState.CHASE:
                    ChaseState();
                    break;
                case ChaserState.CATCH:
                    if (!caught)
                    {
                        CatchState();
                    }
                    break;
                case ChaserState.CINEMATIC:
                    CinematicState();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        // States

        // Intro
        private void IntroEnter()
        {
            for( int i = 0 ; i < Beechez.Count ; i ++ )
            {
                Beechez[i].ChaserAnimator.SetTrigger("IntroIdle");
            }
            
            _chaserState = ChaserState.INTRO;
        }


        private void IntroState()
        {
        }

        private void IntroExit()
        {
            for( int i = 0 ; i < Beechez.Count ; i ++ )
            {
                Beechez[i].IntroExitAction();
            }
        }

        // Ready, Girls are at the very close back.
        private void ReadyEnter()
        {
            _chaserState = ChaserState.READY;
            readyCounter = 1f;
        }


        private void ReadyState()
        {
            // While the game is paused, both the countdown and the movement stop.
            if ( GameManager.userInterface.isGamePased)
            {
                return;
            }
            
            readyCounter -= Time.deltaTime;

            // Chasers close in on a point 1.2 world units behind their targets for about one
            // second only. After that they stay put until the next state change.
            if (readyCounter >= 0)
            {
                for( int i = 0 ; i < Beechez.Count ; i ++ )
                {
                    Beechez[i].MoveToward(Beechez[i].ChaseTarget.position - Vector3.forward * 1.2f, readySpeed);
                    Debug.Log("Call ready state");
                }
            }
        }

        private void ReadyExit()
        {
            
        }

        // Chase
        private void ChaseEnter()
        {
            for( int i = 0 ; i < Beechez.Count ; i ++ )
            {
                // Random.Range with ints excludes the maximum, so each chaser gets a run variant
                // of 0, 1 or 2.
                var index = UnityEngine.Random.Range(0, 3);
                Beechez[i].ChaserAnimator.SetFloat("RandomRun", index);
                Beechez[i].ChaserAnimator.Play("RunTree");
            }
            _chaserState = ChaserState.CHASE;
        }

        private void ChaseState()
        {
            if (GameManager.userInterface.isGamePased)
            {
                return;
            }
            
            // For example, with a chase duration of 5, chasers pursue for about 5 unpaused
            // seconds. They then return to READY, and ChaseExit refills the timer.
            if (currentChaseTimer > 0)
            {
                for( int i = 0 ; i < Beechez.Count ; i ++ )
                {
                    Beechez[i].MoveToward(Beechez[i].ChaseTarget.position, 0.01f);
                }
                currentChaseTimer -= Time.deltaTime;
            }
            else
            {
                SetState(ChaserState.READY);
            }
        }

        private void ChaseExit()
        {
            currentChaseTimer = GameManager.gameConfig.levelConfig.chaserChaseDuration;
        }

        // Catch
        private void CatchEnter()
        {
            _chaserState = ChaserState.CATCH;


             for( int i = 0 ; i < Beechez.Count ; i ++ )
            {
                // Every chase target moves to the same point, so all chasers converge on the
                // caught target.
                Beechez[i].ChaseTarget.position = catchTarget.position + CatchOffset;
            }
        }

        private void CatchState()
        {
            for( int i = 0 ; i < Beechez.Count ; i ++ )
            {
                Beechez[i].MoveToward(Beechez[i].ChaseTarget.position, 0.01f);

                // The first chaser within 0.025 units of its target ends the approach for the
                // whole group.
                if ((Beechez[i].ChaseTarget.position - Beechez[i].ChaserAnimator.transform.position).magnitude <= 0.025f)
                {
                    Debug.Log((Beechez[i].ChaseTarget.position - Beechez[i].ChaserAnimator.transform.position).magnitude);
                    SetState(ChaserState.CINEMATIC);
                }
            }


        }

        private void CatchExit()
        {
            caught = false;
        }

        // Cinematic
        public void CinematicEnter()
        {
            _chaserState = ChaserState.CINEMATIC;

            for( int i = 0 ; i < Beechez.Count ; i ++ )
            {
                Beechez[i].ChaserAnimator.SetTrigger("NoNoNo");
                // Snaps each chaser onto its target so the cinematic starts from the exact catch
                // point.
                Beechez[i].ChaserAnimator.transform.position = Beechez[i].ChaseTarget.position;
            }
        }


        public void CinematicState()
        {
            for( int i = 0 ; i < Beechez.Count ; i ++ )
            {
                // Each frame covers 60% of the remaining turn toward a yaw of i × 120°. Three
                // chasers end up facing 0°, 120° and 240°.
                Beechez[i].ChaserAnimator.transform.rotation = Quaternion.Lerp(Beechez[i].ChaserAnimator.transform.rotation, Quaternion.Euler(Vector3.up * i * 120f), 0.6f);
            }
        }

        public void CinematicExit()
        {
        }

        public void CatchOnDeath()
        {
            CatchOnDeath(PlayerController.instance.playerCharacter.transform);
        }

        public void CatchOnDeath(Transform target)
        {
            catchTarget = target;
            // The player is killed with the caught animation before the state switches to CATCH.
            PlayerController.Kill(DeathAnimationType.DEATH_CAUGHT);
            SetState(ChaserState.CATCH);
        }

        // Girls custom function
        public void GirlsRun()
        {
            for( int i = 0 ; i < Beechez.Count ; i ++ )
            {
                Beechez[i].ChaserAnimator.SetFloat("MoveDirection", 0f);
                Beechez[i].ChaserAnimator.SetTrigger("Run");
            }
        }
        
        public void GirlsStep()
        {
            for( int i = 0 ; i < Beechez.Count ; i ++ )
            {
                Beechez[i].ChaserAnimator.SetTrigger("Step");
            }
        }


        public void GirlsJump()
        {
            for( int i = 0 ; i < Beechez.Count ; i ++ )
            {
                Beechez[i].ChaserAnimator.SetFloat("MoveDirection", 0f);
                Beechez[i].Jump();
            }
        }


        public void GirlsPauseAnimationSpeed(bool b)
        {
            for( int i = 0 ; i < Beechez.Count ; i ++ )
            {
                if (b)
                {
                    // Pausing sets speed to 0. Resuming always sets it to 1, not to whatever speed
                    // it had before.
                    Beechez[i].ChaserAnimator.speed = 0f;
                }
                else
                {
                    Beechez[i].ChaserAnimator.speed = 1f;
                }
            }
        }

        public void DrawGirlsBack ()
        {
            Debug.Log(">>>>>>>>>>>>>>>>>>>>>>   Draw girls back");
            for( int i = 0 ; i < Beechez.Count ; i ++ )
            {
                // Restores the target position saved in Awake. The current state stays unchanged.
                Beechez[i].ChaseTarget.localPosition = Beechez[i].TargetStartPos;
                Beechez[i].IntroExitAction();
            }
        }

        public void PlayRandomCatchSound()
        {
            // Random.Range with ints excludes the maximum, so any entry can be chosen. An empty
            // array would make index 0 out of range.
            MasterAudio.PlaySound(CatchPlayerSounds[Random.Range(0, CatchPlayerSounds.Length)]);
        }

        public void PlayRandomMoveCloserSound()
        {
            MasterAudio.PlaySound(MoveCloserSounds[Random.Range(0, MoveCloserSounds.Length)]);
        }
    }
