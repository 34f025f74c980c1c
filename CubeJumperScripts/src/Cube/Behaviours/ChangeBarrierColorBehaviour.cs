/*
 * Flashes a barrier toward a warning color and back by writing _Color through a property block.
 * Awake caches the renderer, its block, and the material's color as the normal tint. There are two
 * state functions with a TotalTime of 0.5 each: the first lerps from normal to warning, the second
 * from warning to normal.
 */
using DormeNix.Common.Behaviours;
using UnityEngine;
namespace CubeJumper.Scripts.Cube.Behaviours
{
    internal class ChangeBarrierColorBehaviour : StateTimedBehaviour<CubeBarrierMainController>
    {
        private Color normal;
        private Color warning;
        private Renderer meshRenderer;
        private MaterialPropertyBlock propertyBlock;

        protected override void Awake()
        {
            base.Awake();
            meshRenderer = GetComponent<Renderer>();
            propertyBlock = new MaterialPropertyBlock();
            meshRenderer.GetPropertyBlock(propertyBlock);
            // Read once in Awake, so later changes to the material color are not picked up as the
            // normal tint.
            normal = meshRenderer.material.color;
            warning = new Color(.94f, .29f, .29f);

        }

        private void TurnRed(float progress)
        {
          
            propertyBlock.SetColor("_Color", Color.Lerp(normal, warning, progress));
            meshRenderer.SetPropertyBlock(propertyBlock);
        }

        private void TurnNormal(float progress)
        {
            // The exact reverse of TurnRed, so progress 1 returns the barrier to its normal color.
            propertyBlock.SetColor("_Color", Color.Lerp(warning, normal, progress));
            meshRenderer.SetPropertyBlock(propertyBlock);
        }


        protected override StateFunction[] CreateStateFunctions()
        {
            return new StateFunction[]
            {
                new StateFunction {Function = TurnRed, TotalTime = .5f},
                new StateFunction {Function = TurnNormal, TotalTime = .5f},

            };
        }

        protected override void OnComplete()
        {
           
        }

        protected override void OnStartBehaviour()
        {
            
        }
    }
}
