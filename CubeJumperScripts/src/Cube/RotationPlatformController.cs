/*
 * Base for floating platforms: each frame it spins the propeller, turns the platform piece and
 * bobs the whole object within 0.1 above or below a centre height. Start fetches the parts and
 * starts the bob moving down at 0.15 units per second. Subclasses can override SetPropellerColors,
 * Update and RotatePlatformPiece. NotifyAvailableConnection moves the notify behaviour's highlight
 * from one scoring cube to another.
 */
using CubeJumper.Scripts.Cube.Behaviours;
using UnityEngine;

namespace CubeJumper.Scripts.Cube
{
    public class RotationPlatformController : BaseCube
    {
        private PlatformNotifyBehaviour platformNotifyBehaviour;

        /// <summary>
        /// The bob band, set by ChangeOscilationTarget.
        /// </summary>
        private float verticalOscilationMin;
        private float verticalOscilationMax;

        private float oscilationDirection;
        private float oscilationIncrement;
        /// <summary>
        /// Subclasses clear this to freeze the whole animation.
        /// </summary>
        protected bool canOsicilate;

        protected Transform propellerTransform;
        protected Transform platformTransform;

        public GameObject Propeller;
        public GameObject Platform;

        /// <summary>
        /// Propeller and Platform must be assigned before Start runs.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            platformNotifyBehaviour = GetComponent<PlatformNotifyBehaviour>();
            propellerTransform = Propeller.GetComponent<Transform>();
            platformTransform = Platform.GetComponent<Transform>();

            //Set the propeller color so it tells the player which cube groups this platform can take you to
            MeshRenderer propellerRenderer = Propeller.GetComponent<MeshRenderer>();
            SetPropellerColors(propellerRenderer.materials);

            ChangeOscilationTarget();
            oscilationDirection = -1f;
            oscilationIncrement = .15f;
            canOsicilate = true;
        }

        protected virtual void SetPropellerColors(Material[] materials)
        {
        }

        /// <summary>
        /// Re-centres the band on the current height: at y 2.0 the band becomes 1.9 to 2.1. Call
        /// this after moving the platform, or the bob steers it back toward the old band.
        /// </summary>
        public void ChangeOscilationTarget()
        {
            verticalOscilationMin = transform.position.y - .1f;
            verticalOscilationMax = transform.position.y + .1f;
        }

        protected virtual void Update()
        {
            if (canOsicilate == true)
            {
                //ANIMATE THE PROPELLER
                propellerTransform.Rotate(new Vector3(0, 300f * Time.deltaTime, 0));
                
                //ANIMATE THE PLATFORM
                RotatePlatformPiece();

                //Translate the platform up and down
                float additionalVertical = transform.position.y + (oscilationIncrement * oscilationDirection * Time.deltaTime);
                // The direction flips once the next height passes a bound, but that height is
                // still applied this frame. The platform can therefore overshoot by one step,
                // about 0.15 × (1/60) = 0.0025 at 60 fps.
                if (additionalVertical >= verticalOscilationMax)
                {
                    oscilationDirection = -1f;
                }
                if (additionalVertical <= verticalOscilationMin)
                {
                    oscilationDirection = 1f;
                }

                transform.position = new Vector3(transform.position.x, additionalVertical, transform.position.z);
            }
        }

        protected virtual void RotatePlatformPiece()
        {
            // Turns the platform piece at 20°/s, opposite in sense to the propeller.
            platformTransform.Rotate(new Vector3(0, -20f * Time.deltaTime, 0));
        }

        /// <summary>
        /// Relies on Start having fetched the notify behaviour. If a highlight is running, the old
        /// connection gets its original side colour back before the new cube is highlighted.
        /// </summary>
        public virtual void NotifyAvailableConnection(ScoringCube cube)
        {
            if (platformNotifyBehaviour.enabled == true)
            {
                platformNotifyBehaviour.Connection.SideColor = platformNotifyBehaviour.Connection.OriginalSideColor;
                platformNotifyBehaviour.Connection.UpdateSideColor();
                platformNotifyBehaviour.enabled = false;
            }
            platformNotifyBehaviour.Connection = cube;
            platformNotifyBehaviour.StartBehaviour();
        }
    }
}
