/*
 * When the scene starts, looks up the four backdrop walls under the walls object and the floor
 * object, and tints all five with the color set in the inspector. The tint goes through
 * per-renderer property blocks rather than through the materials.
 */
using UnityEngine;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.UI
{
    public class BackdropColorManager : MonoBehaviour
    {
        private const string backdropWallsFormat = "Backdrop.{0}";
        public Color BackDropColor;

        protected virtual void Start()
        {
            var backdropWalls = GameObject.Find(UITokens.BackdropWallsName);
            var backdropFloor = GameObject.Find(UITokens.BackdropFloorName);
            var backdrops = new GameObject[5];
            for (var i = 0; i < 4; i++)
            {
                // Children are found by name, so i = 2 looks for the child named Backdrop.2.
                backdrops[i] = backdropWalls.transform.Find(string.Format(backdropWallsFormat, i)).gameObject;
            }

            backdrops[4] = backdropFloor;

            this.ChangeBackdropColor(backdrops, this.BackDropColor);
        }

        private void ChangeBackdropColor(GameObject[] backdrops, Color color)
        {
            for (var i = 0; i < backdrops.Length; i++)
            {
                var backdrop = backdrops[i];
                var block = new MaterialPropertyBlock();
                var renderer = backdrop.GetComponent<Renderer>();
                // Reading the existing block first keeps any other overrides on this renderer, so
                // only _Color is replaced; the shared material itself is left untouched.
                renderer.GetPropertyBlock(block);
                block.SetColor("_Color", color);
                renderer.SetPropertyBlock(block);
            }
        }
    }
}
