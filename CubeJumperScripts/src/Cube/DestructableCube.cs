/*
 * Colors a destructible cube's top and side renderers with TopColor and SideColor each time the
 * component is enabled. It disables itself in Awake, so the coloring waits until something enables
 * it.
 */
namespace CubeJumper.Scripts.Cube
{
    using Blackhole;
    using UnityEngine;

    public class DestructableCube : DestructableItem
    {
        public Renderer[] TopRenderers;
        public Renderer[] SideRenderers;

        public Color TopColor;
        public Color SideColor;

        private void Awake()
        {
            this.enabled = false;
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            SetColor(TopRenderers, TopColor);
            SetColor(SideRenderers, SideColor);
        }

        private void SetColor(Renderer[] renderers, Color color)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                // A fresh block is filled with the renderer's current overrides and only _Color is
                // changed, leaving other overrides and the shared material untouched.
                MaterialPropertyBlock block = new MaterialPropertyBlock();
                renderers[i].GetPropertyBlock(block);
                block.SetColor("_Color", color);
                renderers[i].SetPropertyBlock(block);
            }
        }
    }
}
