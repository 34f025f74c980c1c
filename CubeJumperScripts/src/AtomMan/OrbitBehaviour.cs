/*
 * Spins every electron once per second about its OrbitAxis around a point 0.5 above its
 * OrbitPoint's ActiveTarget; each electron needs an OrbitPoint before this is enabled.
 */
using UnityEngine;

namespace CubeJumper.Scripts.AtomMan
{
    internal class OrbitBehaviour : MonoBehaviour
    {
        AtomManMainController main;


        void Awake()
        {
            enabled = false;
            main = GetComponent<AtomManMainController>();
        }

        void Update()
        {
            for (int i = 0; i < main.Electrons.Length; i++)
            {
                Electron electron = main.Electrons[i];
                electron.transform.RotateAround(electron.OrbitPoint.ActiveTarget.transform.position + Vector3.up * .5f, electron.OrbitAxis, Time.deltaTime * 360);
            }
        }
    }
}
