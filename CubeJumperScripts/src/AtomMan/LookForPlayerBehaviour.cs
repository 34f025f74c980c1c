/*
 * Turns the atom to face the player and back again, each leg lasting TotalTime, then switches
 * itself off. OnEnable records the current rotation and the direction to the player at that
 * moment, so later player movement does not change the aim; LateUpdate walks a two-state machine,
 * and OnDisable snaps back to the start rotation.
 */
using DormeNix.Common.GameManager;
using UnityEngine;

namespace CubeJumper.Scripts.AtomMan
{
    class LookForPlayerBehaviour : MonoBehaviour
    {

        internal float TotalTime;
        internal Vector3 TargetLocation;

        private AtomManMainController main;
        private Electron mainController;
        private float time;
        private Quaternion startRotation;
        private Quaternion endRotation;

        private float halfTime;

        private enum LookDirection
        {
            LookAtPlayerState,
            LookAtStartState
        }

        private LookDirection CurrentState;

        // Use this for initialization
        void Awake()
        {
            // Stays off until OnLookAtPlayer sets TotalTime and enables it.
            enabled = false;
            main = GetComponent<AtomManMainController>();
            mainController = GetComponent<Electron>();
        }

        void OnEnable()
        {
            time = 0;
            halfTime = TotalTime * .5f;
            startRotation = transform.rotation;
            // LookRotation of the offset faces the player's position at enable time, pitch
            // included.
            endRotation = Quaternion.LookRotation(GameManagerController<CubeJumperGameManager>.Instance.Jumper.transform.position - transform.position);
            CurrentState = LookDirection.LookAtPlayerState;
        }

        void OnDisable()
        {
            // Ensures the atom ends at its start rotation even when disabled mid-turn.
            transform.rotation = startRotation;
        }

        void LateUpdate()
        {
            switch (CurrentState)
            {
                case LookDirection.LookAtPlayerState:
                    // Example: TotalTime 1 with 0.5 s elapsed gives the halfway rotation; once
                    // time passes TotalTime the return leg starts with time reset to 0.
                    if (time < TotalTime)
                    {
                        time += Time.deltaTime;
                        transform.rotation = Quaternion.Lerp(startRotation, endRotation, Mathf.Clamp01(time / TotalTime));
                    }
                    else
                    {
                        CurrentState = LookDirection.LookAtStartState;
                        time = 0;
                    }

                    break;
                case LookDirection.LookAtStartState:
                    if (time < TotalTime)
                    {
                        time += Time.deltaTime;
                        transform.rotation = Quaternion.Lerp(endRotation, startRotation, Mathf.Clamp01(time / TotalTime));
                    }
                    else
                    {
                        enabled = false;
                    }
                    break;

            }
        }
    }
}
