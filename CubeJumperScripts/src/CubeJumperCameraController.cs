/*
 * Fronts the camera effect components fetched in Awake: point-to-target, level pan, shake,
 * celebrate, platform transition and rumble. Each public call fills in an effect's parameters and
 * starts it. Point-to-target is switched on and off rather than started. Following a platform and
 * celebrating turn it off, while PointToTarget and TurnOnPointToTarget turn it back on. Every
 * effect component must be on this GameObject, because a missing one is null and its call throws.
 */
using DormeNix.Common.GameManager;
using System.Collections;
using UnityEngine;
using DormeNix.Common.CameraManager;
using CubeJumper.Scripts.CameraEffects;
using CubeJumper.Scripts.LevelXml;
using System;
using CubeJumper.Scripts.Cube;

namespace CubeJumper.Scripts
{
    public class CubeJumperCameraController : CameraController<CubeJumperCameraController>
    {
        public float Distance;
        public GameObject Lighting;
        public Vector3 lightingplacement;
        public float height;
        protected PointToTarget pointToTarget;
        private PanLevel panLevel;
        public Animator animationController;
        private CameraShakeBahaviour shake;
        private CameraCelebrateBehaviour celebrate;
        private PlatformTransitionEffect platformTransitionEffect;
        private CameraRumbleBehaviour rumble;

        protected virtual void Awake()
        {
            this.pointToTarget = GetComponent<PointToTarget>();
            this.panLevel = GetComponent<PanLevel>();
            this.shake = GetComponent<CameraShakeBahaviour>();
            this.celebrate = GetComponent<CameraCelebrateBehaviour>();
            this.platformTransitionEffect = GetComponent<PlatformTransitionEffect>();
            this.rumble = GetComponent<CameraRumbleBehaviour>();
        }

        public void PointToTarget(GameObject target, float waitTime = 0)
        {
            // A positive wait delays enabling by a realtime wait, which ignores Time.timeScale;
            // with waitTime 1.5 pointing resumes after 1.5 real seconds even while the game is
            // paused.
            if (waitTime > 0f)
            {
                StartCoroutine(WaitToPointToTarget(waitTime));
            }
            else
            {
                this.pointToTarget.enabled = true;
            }
        }

        IEnumerator WaitToPointToTarget(float waitTime)
        {
            yield return new WaitForSecondsRealtime(waitTime);
            this.pointToTarget.enabled = true;
        }

        public virtual void FollowJumperOnPlatform(BaseCube sourceCube, BaseCube targetCube, float time)
        {
            // Pointing stays off after the transition until one of the calls that enable it runs.
            this.pointToTarget.enabled = false;

            this.platformTransitionEffect.SourceCube = sourceCube;
            this.platformTransitionEffect.TargetCube = targetCube;
            this.platformTransitionEffect.TotalTime = time;

            this.platformTransitionEffect.StartBehaviour();
        }

        public void PanLevel(LevelXml.Level level, Action onComplete)
        {
            // onComplete is stored on the pan behaviour rather than called here.
            this.panLevel.LevelXML = level;
            this.panLevel.OnCompleteAction = onComplete;
            this.panLevel.StartBehaviour();
        }

        public void Start()
        {
            // Read in Start, so it replaces any Animator assigned in the inspector.
            this.animationController = this.GetComponent<Animator>();
        }

        public void ShakeCamera(float shakeTime, float magnitude)
        {
            shake.TotalTime = shakeTime;
            shake.Magnitude = magnitude;
            shake.StartBehaviour();
        }

        public void Celebrate(float time)
        {
            // Pointing stays off after celebrating until one of the calls that enable it runs.
            this.pointToTarget.enabled = false;
            this.celebrate.StartBehaviour();
        }

        public void Rumble(float time, float Magnitude)
        {
            rumble.Magnitude = Magnitude;
            rumble.Time = time;
            rumble.StartBehaviour();
        }

        public void TurnOffPointToTarget()
        {
            pointToTarget.enabled = false;
        }

        public void TurnOnPointToTarget() 
        {
            pointToTarget.enabled = true;
        }
    }
}
