/*
 * A guided tap sequence in which each on-screen indicator makes the jumper jump to a fixed cube of
 * the active group, and finishing that jump reveals the next indicator. SpawnFloatingBomber spawns
 * no bomber and instead starts the sequence by blocking jumps and showing indicator 0.
 * SetLevelDefinition adds barriers to every cube of the first current cube group.
 */
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.UI;
using DormeNix.Common.GameManager;
using UnityEngine;
using UnityEngine.UI;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.Level
{
    public class TapAndMoveLevelController : LevelController
    {
        [SerializeField]
        private Image[] indicators;
        /// <summary>
        /// Drives whichever image is assigned to IndicatorImage; it is disabled on each press and
        /// restarted for the next indicator.
        /// </summary>
        private TapAndMoveIndicatorBehaviour tapIndicatorBehaviour;
        private int indicatorIndex;

        public override bool IsRascalAllowed
        {
            get
            {
                return false;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            this.tapIndicatorBehaviour = this.GetComponent<TapAndMoveIndicatorBehaviour>();
        }

        public override void SetLevelDefinition<T>(T level)
        {
            base.SetLevelDefinition(level);
            var group = GameManagerController<CubeJumperGameManager>.Instance.GetCurrentCubeGroups()[0];
            var barrierPrefab = Resources.Load(CubeToken.BarrierName) as GameObject;
            for (int i = 0; i < group.Count; i++)
            {
                var scoringCube = group[i];
                this.SetupBarriers(scoringCube, barrierPrefab);
            }
        }

        public void OnIndicatorPressed(int index)
        {
            this.indicators[index].gameObject.SetActive(false);
            tapIndicatorBehaviour.enabled = false;
            // Indicator to cube mapping: 0→7, 1→5, 2→2, 3→4. Indicator 3 sets no completion
            // action, so no indicator follows its jump.
            switch (index)
            {
                case 0:
                    gameManager.Jumper.JumpToNextTarget(gameManager.ActiveGroup[7], 0f);
                    gameManager.Jumper.OnJumpCompleteAction = () => 
                    {
                        OnJumpComplete();
                    };
                    break;
                case 1:
                    gameManager.Jumper.JumpToNextTarget(gameManager.ActiveGroup[5], 0f);
                    gameManager.Jumper.OnJumpCompleteAction = () =>
                    {
                        OnJumpComplete();
                    };
                    break;
                case 2:
                    gameManager.Jumper.JumpToNextTarget(gameManager.ActiveGroup[2], 0f);
                    gameManager.Jumper.OnJumpCompleteAction = () => 
                    {
                        OnJumpComplete();
                    };
                    break;
                case 3:
                    gameManager.Jumper.JumpToNextTarget(gameManager.ActiveGroup[4], 0f);
                    break;
            }

            // Stores the next indicator to show; for example, pressing 1 stores 2, which
            // OnJumpComplete reveals.
            index++;
            indicatorIndex = index;
        }

        private void OnJumpComplete()
        {
            // Blocks free jumping so the jumper waits for the next indicator tap.
            gameManager.Jumper.CanJump = false;
            this.indicators[indicatorIndex].gameObject.SetActive(true);
            this.tapIndicatorBehaviour.IndicatorImage = this.indicators[indicatorIndex];
            this.tapIndicatorBehaviour.StartBehaviour();
        }

        public override void SpawnFloatingBomber()
        {
            gameManager.Jumper.CanJump = false;
            this.indicators[0].gameObject.SetActive(true);
            this.tapIndicatorBehaviour.IndicatorImage = this.indicators[0];
            this.tapIndicatorBehaviour.StartBehaviour();
        }
    }
}
