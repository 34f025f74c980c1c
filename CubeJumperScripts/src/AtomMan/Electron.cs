/*
 * Carries one electron's orbit state, set by the controller's SetupElectrons, and the hop offsets
 * written by MoveBehaviour, and plays its sparks on any collision or trigger contact.
 */
using CubeJumper.Scripts.Cube;
using UnityEngine;

namespace CubeJumper.Scripts.AtomMan
{
    class Electron : MonoBehaviour
    {
        [SerializeField]
        public TrailRenderer ElectronTrail;
        AtomManMainController main;
        internal Vector3 OrbitAxis;
        internal ScoringCube OrbitPoint;
        internal Vector3 MidPoint;
        internal Vector3 StartingPoint;
        internal Vector3 EndingPoint;
        internal BoxCollider BoxCollider;
        ParticleSystem sparks;
        protected OrbitBehaviour orbitBehaviour;



        private void Awake()
        {
            main = GetComponent<AtomManMainController>();
            orbitBehaviour = GetComponent<OrbitBehaviour>();
            BoxCollider = GetComponent<BoxCollider>();
            sparks = GetComponent<ParticleSystem>();
            // Replaces the serialized trail with the TrailRenderer on this object; the
            // controller's Update then sets its time.
            ElectronTrail = GetComponent<TrailRenderer>();
        }

        private void Start()
        {
            ElectronTrail.motionVectorGenerationMode = MotionVectorGenerationMode.Camera;
        }

        private void OnEnable()
        {
            
        }

        internal void Orbit()
        {
            orbitBehaviour.enabled = true;
        }

        public void OnCollisionEnter(Collision collision)
        {
            // sparks is null when the object has no ParticleSystem, and contacts then do nothing.
            if (sparks != null)
            {
                sparks.Play();
            }
        }

        public void OnTriggerEnter(Collider other)
        {
            
            if (sparks != null)
            {
                sparks.Play();

            }
        }
    }
}
