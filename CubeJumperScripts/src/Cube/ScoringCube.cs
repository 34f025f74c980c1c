/*
 * A cube the jumper scores on: each jumper contact or firework landing moves StepsCompleted one
 * step toward StepTargetCount and starts a colour blend. The step that first reaches the target
 * adds ScoringValue and a completed count to both the level and the total scores kept by the game
 * manager singleton. A rascal collision runs this in reverse. A jumper contact also makes this
 * cube's group the active one, registers one-shot slinky and electron spawn callbacks, clears the
 * Voided occupant bit and notifies neighbouring rotation platforms. Colours go through
 * MaterialPropertyBlocks that Awake creates, so Awake must run before any colour or render call.
 */
using UnityEngine;
using DormeNix.Common.GameManager;
using DormeNix.Common.Events;
using CubeJumper.Scripts.Cube.Behaviours;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.Cube
{
    public class ScoringCube : BaseCube
    {
        /// <summary>
        /// Renderer of the bottom button; sideRenderer and topRenderer, which Awake also assigns,
        /// are inherited rather than declared here.
        /// </summary>
        private Renderer bottomRenderer;
        /// <summary>
        /// One property block per renderer lets each part take its own _Color while its material
        /// stays shared.
        /// </summary>
        private MaterialPropertyBlock sidePropertyBlock;
        private MaterialPropertyBlock topPropertyBlock;
        private MaterialPropertyBlock bottomPropertyBlock;
        /// <summary>
        /// Baseline side colour. Setting OriginalSideColor also resets SideColor, while setting
        /// SideColor directly leaves this baseline unchanged.
        /// </summary>
        private Color originalSideColor;

        /// <summary>
        /// Taken from the same GameObject in Awake. CheckScore and OnCollisionWithRascal call
        /// StartBehaviour on it without a null check, so this component must be present.
        /// </summary>
        internal BlendScoringCubeColorBehaviour blendBehaviour;
        /// <summary>
        /// May be absent; SpawnSlinky checks it for null.
        /// </summary>
        internal SpawnSlinkyBehavior spawnSlinkyBehaviour;

        /// <summary>
        /// UpdateTopColor applies this to both the top and the bottom button, and
        /// GetSourceColorForBlend returns it.
        /// </summary>
        public Color TopColor;

        public Color SideColor;

        public Color OriginalSideColor
        {
            get
            {
                return originalSideColor;
            }
            set
            {
                originalSideColor = value;
                this.SideColor = value;
            }
        }

        public CubeBarrierMainController TopLeftBarrier;
        public CubeBarrierMainController TopRightBarrier;
        public CubeBarrierMainController BottomLeftBarrier;
        public CubeBarrierMainController BottomRightBarrier;

        /// <summary>
        /// Kept within 0..StepTargetCount: CheckScore only adds a step below the target and
        /// OnCollisionWithRascal only removes one above zero. With a target of 2, the first contact
        /// gives 1, the second gives 2 and scores, and a third changes nothing.
        /// </summary>
        public int StepTargetCount;
        public int StepsCompleted;

        public int ScoringValue;

        public bool IsSpawnTarget;
        public bool IsBomberTarget;

        public bool CanSpawnSlinky;
        public bool IsSlinkySpawnTrigger;
        public bool IsElectronSpawnTrigger;

        /// <summary>
        /// With StepTargetCount 0 the cube is complete at once, and CheckScore never adds a step to
        /// it, so it never scores.
        /// </summary>
        public bool IsCubeComplete { get { return StepsCompleted >= StepTargetCount; } }

        /// <summary>
        /// Gates the neighbour platform notification in OnJumperContact; Awake sets it to true.
        /// </summary>
        public bool EnablePlatformNotification { get; set; }

        /// <summary>
        /// The prefab needs children named CubeToken.ButtonTop and ButtonBottom. transform.Find
        /// returns null for a missing name, and reading .gameObject from it then throws.
        /// </summary>
        protected override void Awake()
        {
            this.StepsCompleted = 0;

            this.blendBehaviour = GetComponent<BlendScoringCubeColorBehaviour>();
            this.spawnSlinkyBehaviour = GetComponent<SpawnSlinkyBehavior>();

            this.sidePropertyBlock = new MaterialPropertyBlock();
            this.sideRenderer = this.GetRendererAndPropertyBlock(this.gameObject, this.sidePropertyBlock);

            this.topPropertyBlock = new MaterialPropertyBlock();
            this.topRenderer = this.GetRendererAndPropertyBlock(this.transform.Find(CubeToken.ButtonTop).gameObject, this.topPropertyBlock);
            this.bottomPropertyBlock = new MaterialPropertyBlock();
            this.bottomRenderer = this.GetRendererAndPropertyBlock(this.transform.Find(CubeToken.ButtonBottom).gameObject, this.bottomPropertyBlock);

            // The ScoringCube type is what other cubes' switches on JumperCubeType see.
            this.JumperCubeType = CubeType.ScoringCube;
            EnablePlatformNotification = true;
        }

        public void UpdateSideColor()
        {
            // OnOccupantChanged also calls this to undo its debug tint once the cube has no
            // occupant.
            this.UpdateShaderProperties(this.sidePropertyBlock, this.sideRenderer, this.SideColor);
        }

        public void UpdateTopColor()
        {
            // The top and bottom buttons always share TopColor.
            this.UpdateShaderProperties(this.topPropertyBlock, this.topRenderer, this.TopColor);
            this.UpdateShaderProperties(this.bottomPropertyBlock, this.bottomRenderer, this.TopColor);
        }

        /// <summary>
        /// Only hides the three renderers; the cube's steps, occupant and neighbours are untouched.
        /// </summary>
        public void StopRendering()
        {
            this.topRenderer.enabled = false;
            this.bottomRenderer.enabled = false;
            this.sideRenderer.enabled = false;
        }

        public virtual void OnJumperContact()
        {
            // Every contact makes this cube's Group the active group, even when no step is scored.
            // SpringboardPlatformController.ReleaseJumper reads this to pick a target in another
            // group.
            GameManagerController<CubeJumperGameManager>.Instance.ActiveGroup = this.Group;

            if (!this.IsActive)
            {
                this.IsActive = true;
            }

            // The achievement step and the jumper as contact source are recorded only for the
            // contact that completes the cube.
            if (this.CheckScore())
            {
                GameManagerController<CubeJumperGameManager>.Instance.AchievementsService.DoYouEvenJumpSteps++;
                GameManagerController<CubeJumperGameManager>.Instance.LastCubeContactSource = CubeContactSource.Jumper;
            }

            // The trigger fires once, because it is cleared after registering. While a slinky is
            // already active it is skipped but kept, so a later contact can still fire it.
            if (this.IsSlinkySpawnTrigger && !GameManagerController<CubeJumperGameManager>.Instance.IsSlinkyActive)
            {
                GameManagerController<CubeJumperGameManager>.Instance.SetSlinkySpawnTrigger(SpawnSlinky, this.CubeIndex);
                this.IsSlinkySpawnTrigger = false;
            }
            if (this.IsElectronSpawnTrigger && !GameManagerController<CubeJumperGameManager>.Instance.IsElectronActive)
            {
                GameManagerController<CubeJumperGameManager>.Instance.SetElectronSpawnTrigger(SpawnAtom, this.CubeIndex);
                this.IsElectronSpawnTrigger = false;
            }

            // XOR clears the bit only because the test has just shown it is set; without the test,
            // XOR would set it on a cube without it. An Occupant of Voided|Rascal keeps just
            // Rascal.
            if ((Occupant & (int)CubeOccupantType.Voided) == (int)CubeOccupantType.Voided)
            {
                Occupant ^= (int)CubeOccupantType.Voided;
            }

            if (EnablePlatformNotification)
            {
                // All four diagonal neighbours are checked; empty slots are skipped inside the
                // helper.
                CheckIfPlatformIsConnected(this.TopLeft);
                CheckIfPlatformIsConnected(this.TopRight);
                CheckIfPlatformIsConnected(this.BottomRight);
                CheckIfPlatformIsConnected(this.BottomLeft);
            }
        }

        /// <summary>
        /// Scores like a jumper contact, without the achievement step or the group change. The
        /// landed event is published whether or not a step was counted.
        /// </summary>
        protected override void OnCollisionWithFireworkPiece()
        {
            if (this.CheckScore())
            {
                GameManagerController<CubeJumperGameManager>.Instance.LastCubeContactSource = CubeContactSource.FireWork;
            }
            EventManager.Publish(EventKey.FireworkPieceLandedEvent);
        }

        private bool CheckScore()
        {
            var result = false;

            // No step is taken while the cube is full or the jumper is dead.
            if ((StepsCompleted < StepTargetCount) && !GameManagerController<CubeJumperGameManager>.Instance.Jumper.dead)
            {
                StepsCompleted++;
                
                // The blend target comes from GetTargetColorForBlend, which uses the step count
                // just raised.
                blendBehaviour.StartBehaviour();

                // Equality makes the score go in once, on the completing step; later calls fail
                // the < test above.
                if (StepsCompleted == StepTargetCount)
                {
                    GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.CompletedCubeCount++;
                    GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.LevelScore.TotalCubeScore += this.ScoringValue;
                    GameManagerController<CubeJumperGameManager>.Instance.TotalScore.TotalCubeScore += this.ScoringValue;
                    GameManagerController<CubeJumperGameManager>.Instance.TotalScore.TotalCompletedCubeCount++;

                    GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.UpdateLevelProgress();
                    result = true;
                }
            }

            // Runs on every call, so a completing step updates level progress twice and a call on
            // a full cube still updates it once.
            GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.UpdateLevelProgress();

            return result;
        }

        /// <summary>
        /// Passes this cube to a neighbouring platform so the platform knows it can be reached from
        /// here; null slots are ignored.
        /// </summary>
        private void CheckIfPlatformIsConnected(BaseCube connection)
        {
            if (connection == null)
            {
                return;
            }

            // Any other neighbour type gets no notification.
            switch (connection.JumperCubeType)
            {
                case CubeType.PushButton:
                case CubeType.TravelingPlatform:
                case CubeType.SpringBoard:
                    {
                        // Debug launches skip the notification. The springboard and traveling
                        // platforms shown here derive from RotationPlatformController, which is
                        // what the cast expects.
                        if (GameManagerController<CubeJumperGameManager>.Instance.MenuLevelLaunch != MenuLaunchType.Debug)
                        {
                            (connection as RotationPlatformController).NotifyAvailableConnection(this);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Undoes one step only when the cube has a step and the rascal on it. A full cube
        /// first gives back its score and completed count, so scores never drop for a partial cube.
        /// </summary>
        protected override void OnCollisionWithRascal()
        {
            if (this.StepsCompleted > 0)
            {
                if ((Occupant & (int)CubeOccupantType.Rascal) == (int)CubeOccupantType.Rascal)
                {
                    // A full cube gives its score back before it loses the step. With a target of
                    // 3 and 3 steps, ScoringValue and one completed cube are removed and the steps
                    // drop to 2; a later contact completes the cube again and adds them back.
                    if (StepsCompleted == StepTargetCount)
                    {
                        GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.CompletedCubeCount--;
                        GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.LevelScore.TotalCubeScore -= this.ScoringValue;
                        GameManagerController<CubeJumperGameManager>.Instance.TotalScore.TotalCubeScore -= this.ScoringValue;
                        GameManagerController<CubeJumperGameManager>.Instance.TotalScore.TotalCompletedCubeCount--;

                        GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.UpdateLevelProgress();
                    }

                    StepsCompleted--;
                    blendBehaviour.StartBehaviour();
                }
            }
        }

        protected override void OnOccupantChanged()
        {
            // Occupant tinting is a debug-launch aid only; in other launch modes, occupant changes
            // leave the colours alone.
            if (GameManagerController<CubeJumperGameManager>.Instance.MenuLevelLaunch == MenuLaunchType.Debug)
            {
                // An Occupant above 0 with none of the listed flags adds nothing to the list and
                // leaves the colour as it was.
                if (Occupant > 0)
                {
                    var list = new System.Collections.Generic.List<Color>();
                    if ((Occupant & (int)CubeOccupantType.Drawr) == (int)CubeOccupantType.Drawr)
                    {
                        list.Add(new Color(0f, 0.59f, 1f));
                    }

                    if ((Occupant & (int)CubeOccupantType.Cardboard) == (int)CubeOccupantType.Cardboard)
                    {
                        list.Add(new Color(0f, 0.58f, 0.39f));
                    }

                    if ((Occupant & (int)CubeOccupantType.Barrier) == (int)CubeOccupantType.Barrier)
                    {
                        list.Add(new Color(0.6f, 0.38f, 0.95f));
                    }

                    if ((Occupant & (int)CubeOccupantType.IndexCard) == (int)CubeOccupantType.IndexCard)
                    {
                        list.Add(new Color(1f, 0.49f, 0f));
                    }

                    if ((Occupant & (int)CubeOccupantType.Firework) == (int)CubeOccupantType.Firework)
                    {
                        list.Add(new Color(1f, 0.29f, 0.2f));
                    }

                    if ((Occupant & (int)CubeOccupantType.Rascal) == (int)CubeOccupantType.Rascal)
                    {
                        list.Add(new Color(0.63f, 0.03f, 0.03f));
                    }

                    if ((Occupant & (int)CubeOccupantType.Fly) == (int)CubeOccupantType.Fly)
                    {
                        list.Add(new Color(0.12f, 0.82f, 0.92f));
                    }

                    if ((Occupant & (int)CubeOccupantType.GoldenInfinity) == (int)CubeOccupantType.GoldenInfinity)
                    {
                        list.Add(new Color(1f, 0.78f, 0f));
                    }

                    if ((Occupant & (int)CubeOccupantType.Voided) == (int)CubeOccupantType.Voided)
                    {
                        list.Add(new Color(0, 0f, 0f));
                    }

                    if (list.Count > 0)
                    {
                        // Folds the colours with repeated 50% lerps, so later entries weigh more:
                        // with A, B and C the result is 0.25A + 0.25B + 0.5C.
                        Color top = list[0];
                        if (list.Count > 1)
                        {
                            for (int i = 1; i < list.Count; i++)
                            {
                                top = Color.Lerp(top, list[i], 0.5f);
                            }
                        }

                        // Only the side block is tinted and the SideColor field is not changed, so
                        // UpdateSideColor can restore it.
                        this.UpdateShaderProperties(sidePropertyBlock, sideRenderer, top);
                    }
                }
                else
                {
                    this.UpdateSideColor();
                }
            }
        }

        private void UpdateShaderProperties(MaterialPropertyBlock propertyBlock, Renderer renderer, Color color)
        {
            // With a null renderer the colour is not set and nothing is applied.
            if (renderer != null)
            {
                // Setting _Color on the property block changes this renderer without creating a
                // per-renderer material instance.
                propertyBlock.SetColor("_Color", color);
                renderer.SetPropertyBlock(propertyBlock);
            }
        }

        /// <summary>
        /// Registered through SetSlinkySpawnTrigger together with this cube's index; the game
        /// manager decides when to invoke it.
        /// </summary>
        protected virtual void SpawnSlinky()
        {
            // StartBehaviour enables the spawn after its own level-complete check, so a complete
            // level starts none.
            if (spawnSlinkyBehaviour != null && !GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.LevelComplete)
            {
                spawnSlinkyBehaviour.StartBehaviour();
            }
        }

        private void SpawnAtom()
        {
            // Registered through SetElectronSpawnTrigger, which hands this cube to the level's
            // electron spawn.
            GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.SpawnElectron(this);
        }

        /// <summary>
        /// The blend runs from TopColor to the theme's completed colour for the current step count;
        /// subclasses may override either end.
        /// </summary>
        internal virtual Color GetSourceColorForBlend()
        {
            return TopColor;
        }

        internal virtual Color GetTargetColorForBlend()
        {
            return GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.GenericTheme.GetCubeCompletedColor(this.StepsCompleted);
        }

        public void ExplodeBarriers()
        {
            // Each barrier that is assigned explodes; unassigned ones are skipped.
            if (TopLeftBarrier != null)
            {
                TopLeftBarrier.Explode();
            }
            if (this.TopRightBarrier != null)
            {
                TopRightBarrier.Explode();
            }
            if (BottomLeftBarrier != null)
            {
                BottomLeftBarrier.Explode();
            }
            if (BottomRightBarrier != null)
            {
                BottomRightBarrier.Explode();
            }
        }
    }
}
