/*
 * Changes the assigned menu cube's colour when a flip lands, passing true for a front flip and
 * false for a back flip; with no menu cube assigned, nothing happens.
 */
using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.States;
using UnityEngine;

namespace CubeJumper.Scripts.Jumper
{
    class MenuCubeBehaviour : MonoBehaviour
    {
        public MenuCube MenuCube;


        private void OnFrontFlipLanded()
        {
            if(MenuCube != null)
                MenuCube.ChangeColor(true);
        }

        private void OnBackFlipLanded()
        {
            if (MenuCube != null)
                MenuCube.ChangeColor(false);
        }
    }
}
