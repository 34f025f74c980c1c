/*
 * A scoring cube used on menus that never reacts to the jumper landing and only blends its top
 * color between its start color and AlternateColor. Start records the start color, marks the cube
 * as a menu cube and begins a blend toward the alternate color. ChangeColor picks the direction of
 * the blend, and the two overrides give the blend behaviour its endpoints.
 */
namespace CubeJumper.Scripts.Cube
{
    using UnityEngine;

    public class MenuCube : ScoringCube
    {
        public Color AlternateColor;
        Color startColor;
        Color sourceColor;
        Color targetColor;
        protected override void Start()
        {
            base.Start();

            // Captured after base.Start has run, so it is the top color as it stands at that
            // point.
            startColor = TopColor;

            sourceColor = startColor;
            targetColor = AlternateColor;

            JumperCubeType = CubeType.MenuCube;

            ChangeColor(false);
        }

        public void ChangeColor(bool isAlternate)
        {
            // True blends from AlternateColor back to the start color; false blends from the start
            // color to AlternateColor.
            if (isAlternate)
            {
                sourceColor = AlternateColor;
                targetColor = startColor;
            }
            else
            {
                sourceColor = startColor;
                targetColor = AlternateColor;
            }

            // The endpoints are supplied to the blend through GetSourceColorForBlend and
            // GetTargetColorForBlend.
            blendBehaviour.StartBehaviour();
        }

        protected override void OnCollisionWithJumper(GameObject jumper)
        {
            // never change color when the jumper lands on me
        }

        internal override Color GetSourceColorForBlend()
        {
            return sourceColor;
        }

        internal override Color GetTargetColorForBlend()
        {
            return targetColor;
        }
    }
}
