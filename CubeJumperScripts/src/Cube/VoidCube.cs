/*
 * A cube with no visible body: Start removes its renderer, targets the child named
 * CubeToken.TargetTopName and marks the cube as Void.
 */
using UnityEngine;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.Cube
{
    public class VoidCube : BaseCube
    {
        public bool IsKillSlinkyTrigger;

        protected override void Start()
        {
            base.Start();

            Destroy(GetComponent<Renderer>());
            this.ActiveTarget = this.transform.Find(CubeToken.TargetTopName).gameObject;
            this.JumperCubeType = CubeType.Void;
        }
    }
}
