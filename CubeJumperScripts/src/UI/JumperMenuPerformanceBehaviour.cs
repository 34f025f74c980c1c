/*
 * Keeps a menu figure performing: from Start, a coroutine endlessly alternates between the
 * front-flip and back-flip animations on the assigned Animator.
 */
using System.Collections;
using CubeJumper.Scripts.Cube;
using UnityEngine;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.UI
{
    public class JumperMenuPerformanceBehaviour : MonoBehaviour
    {
        private bool flipSide;
        public Animator AnimationController;
        public MenuCube MenuCube;

        private void Start()
        {
            this.StartCoroutine(this.Perform());
        }

        private IEnumerator Perform()
        {
            // One flip every 2.2 seconds while the object lives.
            while (true)
            {
                // Toggled before the choice, and the field starts false, so the first animation is
                // the front flip, then back, front and so on.
                this.flipSide = !this.flipSide;
                var animationName = this.flipSide ? JumperTokens.FrontFlipAnimationName : JumperTokens.BackFlipAnimationName;
                this.AnimationController.Play(animationName);
                yield return new WaitForSeconds(2.2f);
            }
        }
    }
}
