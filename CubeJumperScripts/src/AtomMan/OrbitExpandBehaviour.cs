/*
 * After a hop, pushes each electron out from its orbit centre over TotalTime, then ends the hop by
 * moving the atom onto the target and making the target the current cube.
 */
using UnityEngine;

namespace CubeJumper.Scripts.AtomMan
{
    class OrbitExpandBehaviour : MonoBehaviour
    {

        AtomManMainController main;

        private float time;

        internal float TotalTime = 1f;

        private float startRadius = .05f;

        private float endRadius = .5f;

        // Use this for initialization
        void Awake()
        {
            enabled = false;

            main = GetComponent<AtomManMainController>();
        }

        void OnEnable()
        {
            time = 0;
        }

        void Update()
        {


            if (time > TotalTime)
            {
                enabled = false;
                // Clears the electron bit from the old cube before CurrentCube is replaced; the
                // electron loop below still runs once more this frame.
                transform.position = main.moveBehaviour.TargetCube.ActiveTarget.transform.position + Vector3.up * .5f;
                main.moveBehaviour.SetCurrentCubeOccupant();
                main.moveBehaviour.CurrentCube = main.moveBehaviour.TargetCube;
            }

            for (int i = 0; i < main.Electrons.Length; i++)
            {
                Electron electron = main.Electrons[i];
                Vector3 axis = electron.transform.position - (electron.OrbitPoint.ActiveTarget.transform.position + Vector3.up * .5f);
                // Radius is endRadius times progress clamped to 0.01..1: at 0.5 s of 1 s it is
                // 0.25, starting from 0.005.
                electron.transform.position = electron.OrbitPoint.ActiveTarget.transform.position + Vector3.up * .5f + axis.normalized * (endRadius * Mathf.Clamp(time / TotalTime, .01f, 1f));
            }


            if (main.moveBehaviour.TargetCube.Occupant == (int)Constants.CubeOccupantType.None)
            {
                main.moveBehaviour.TargetCube.Occupant = (int)Constants.CubeOccupantType.Electron;
            }

            time += Time.deltaTime;

        }
    }
}
