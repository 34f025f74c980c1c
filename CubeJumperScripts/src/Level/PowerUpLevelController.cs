/*
 * Adds timed power-up drops to a level. Each frame, Update compares the level's cube score with
 * scoringOffset. Once the gain reaches ScoringInterval, it moves the offset up, rolls a type in
 * SetNextPowerUpType and has DeliverPowerUp instantiate that prefab above a cube picked by
 * ChooseSpawnCube from the active group. SetPowerUpParameters must run, through
 * SetLevelDefinition, before any roll, because Awake leaves percentages empty and the lookup in
 * SetNextPowerUpType needs every type as a key. A bomb's callback runs OnEnemiesExplodedComplete,
 * which clears enemy occupants, explodes rascal guards and schedules the enemies' return.
 * Subclasses change the interval, the spawn rules or the callbacks through the virtual hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.PowerUp.BombPowerUp;
using CubeJumper.Scripts.PowerUp.FireWorks;
using CubeJumper.Scripts.PowerUp.TimeWarp;
using DormeNix.Common.GameManager;
using UnityEngine;

namespace CubeJumper.Scripts.Level
{
    /// <summary>
    /// Spawns a power-up onto the active group each time the cube score gains ScoringInterval over
    /// the last delivery.
    /// </summary>
    public class PowerUpLevelController : LevelController
    {
        /// <summary>
        /// The range limits only inspector editing; SetPowerUpParameters overwrites the value with
        /// 250, and StaircaseController with 180.
        /// </summary>
        [Range(20, 500)]
        public int ScoringInterval;
        public PowerUpType OverridePowerUpType;
        private GameObject bombPrefab;
        private GameObject timeWarpPrefab;
        private GameObject fireworkPrefab;
        /// <summary>
        /// The level's TotalCubeScore at the last delivery, so the next one is measured from here.
        /// </summary>
        protected int scoringOffset;
        protected PowerUpType nextType;
        protected PowerUpType[] powerUpTypes;
        /// <summary>
        /// Reused by each ChooseSpawnCube call, which clears it first; it holds candidates only
        /// during that call.
        /// </summary>
        protected List<ScoringCube> targetCubes;
        protected Dictionary<PowerUpType, float> percentages;

        public override bool CanEnemiesExplode
        {
            get
            {
                return true;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // Any inspector value is discarded at Awake; only code set afterwards forces a type.
            this.OverridePowerUpType = PowerUpType.None;
            this.targetCubes = new List<ScoringCube>();
            this.percentages = new Dictionary<PowerUpType, float>();
            timeWarpPrefab = Resources.Load(PowerUpToken.TimeWarpPrefabName) as GameObject;
            this.bombPrefab = Resources.Load(PowerUpToken.BombPrefabName) as GameObject;
            this.fireworkPrefab = Resources.Load(PowerUpToken.FireworkPrefabName) as GameObject;
            // Ordered by ascending cumulative threshold, which SetNextPowerUpType relies on when
            // it stops at the first match.
            this.powerUpTypes = new PowerUpType[]
            {
                PowerUpType.Firework,
                PowerUpType.Bomb,
                PowerUpType.TimeWarp
            };
        }

        public override void SetLevelDefinition<T>(T level)
        {
            base.SetLevelDefinition(level);
            // With the offset reset to zero, each level counts its first power-up from a score of
            // zero.
            SetPowerUpParameters();
        }

        protected virtual void SetPowerUpParameters()
        {
            this.percentages = new Dictionary<PowerUpType, float>();
            // These are cumulative thresholds, checked in powerUpTypes order. A roll up to 0.25
            // gives a firework, up to 0.45 a bomb, and anything else a time warp. The order of
            // powerUpTypes must match.
            this.percentages[PowerUpType.Firework] = 0.25f;
            this.percentages[PowerUpType.Bomb] = 0.45f;
            this.percentages[PowerUpType.TimeWarp] = 1f;

            // Update always calls SetNextPowerUpType before DeliverPowerUp, so this starting value
            // is replaced before it is read.
            this.nextType = PowerUpType.TimeWarp;
            // The first drop comes once the cube score reaches the full interval, for example 250.
            this.scoringOffset = 0;
            this.ScoringInterval = 250;
        }

        protected virtual void SetNextPowerUpType()
        {

            // A forced type skips both the roll and the firework-to-bomb swap.
            if (this.OverridePowerUpType != PowerUpType.None)
            {
                this.nextType = this.OverridePowerUpType;
                return;
            }

            // The float Range includes both ends, and a roll of exactly 1 still meets the TimeWarp
            // threshold of 1, so the loop always assigns a type.
            var roll = UnityEngine.Random.Range(0f, 1f);
            for (int index = 0; index < powerUpTypes.Length; index++)
            {
                var item = powerUpTypes[index];
                // Worked case: a roll of 0.3 is above 0.25 and at most 0.45, so it picks Bomb.
                if (roll <= this.percentages[item])
                {
                    this.nextType = item;
                    if (this.nextType == PowerUpType.Firework)
                    {
                        if (this.gameManager.ActiveGroup != null)
                        {
                            var activeGroup = this.gameManager.ActiveGroup;
                            var perfectSteps = 0;
                            for (int scoreIndex = 0; scoreIndex < activeGroup.Count; scoreIndex++)
                            {
                                // A cube counts as perfect once its completed steps reach its step
                                // target.
                                if (activeGroup[scoreIndex].StepsCompleted >= activeGroup[scoreIndex].StepTargetCount)
                                {
                                    perfectSteps++;
                                }
                            }

                            // If at least half the cubes have all their steps done, or there is no
                            // active group, a rolled firework becomes a bomb.
                            float completedRatio = Mathf.Clamp01(( (float)perfectSteps / activeGroup.Count));
                            // With 8 cubes, 4 perfect gives 0.5 and swaps in a bomb, while 3
                            // perfect gives 0.375 and keeps the firework.
                            if (completedRatio >= .5f)
                            {
                                print("Pulled a Firework for a Bomb");
                                this.nextType = PowerUpType.Bomb;
                            }
                        }
                        else
                        {
                            this.nextType = PowerUpType.Bomb;
                        }
                    }
                    // Stops at the first threshold met, so later types with higher thresholds are
                    // not considered.
                    break;
                }
            }
        }

        protected override void Update()
        {
            // No power-up is checked or delivered until the level is active.
            if (this.IsLevelActive)
            {
                if (this.CheckIfNextPowerUpIsAvailable())
                {
                    // The offset moves up to the current score before delivery. With an interval
                    // of 250, a score of 260 delivers, and the next one comes at 510.
                    this.scoringOffset = GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.LevelScore.TotalCubeScore;
                    this.SetNextPowerUpType();
                    this.DeliverPowerUp();
                }
            }

            base.Update();
        }

        protected virtual bool CheckIfNextPowerUpIsAvailable()
        {
            // Worked case: with an offset of 260 and a score of 400, the delta is 140, which is
            // below 250, so nothing is delivered yet.
            var delta = GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.LevelScore.TotalCubeScore - this.scoringOffset;
            // An interval of zero or less disables power-ups.
            return delta >= ScoringInterval && this.ScoringInterval > 0;
        }

        protected virtual ScoringCube ChooseSpawnCube(CubeGroup group)
        {
            if (group == null)
            {
                return null;
            }
            this.targetCubes.Clear();
            for (int index = 0; index < group.Count; index++)
            {
                var item = group[index];
                // A cube is a candidate only if both bottom neighbours exist and are scoring or
                // never-ending cubes.
                if (item.BottomLeft != null && (item.BottomLeft.JumperCubeType == BaseCube.CubeType.ScoringCube || item.BottomLeft.JumperCubeType == BaseCube.CubeType.NeverEnding))
                {
                    if (item.BottomRight != null && ( item.BottomRight.JumperCubeType == BaseCube.CubeType.ScoringCube || item.BottomRight.JumperCubeType == BaseCube.CubeType.NeverEnding))
                    {
                        // Occupant is a bit mask, so the jumper is detected by its bit, whatever
                        // other occupants share the cube.
                        var jumperValue = (int)CubeOccupantType.Jumper;
                        // A cube qualifies only if it is empty, both bottom neighbours are Normal
                        // or NeverEnding, and no neighbour holds the jumper. Missing top
                        // neighbours count as clear.
                        if (item.Occupant <= 0 && (item.BottomLeft.Occupant & jumperValue) != jumperValue && (item.BottomRight.Occupant & jumperValue) != jumperValue)
                        {
                            // A missing top neighbour passes; a present one must not hold the
                            // jumper.
                            if (item.TopLeft == null || (item.TopLeft != null && (item.TopLeft.Occupant & jumperValue) != jumperValue))
                            {
                                if (item.TopRight == null || (item.TopRight != null && (item.TopRight.Occupant & jumperValue) != jumperValue))
                                {
                                    this.targetCubes.Add(item);
                                }
                            }
                        }
                    }
                }
            }

            if (this.targetCubes.Count > 0)
            {
                // The integer Range excludes its upper bound, so every index is valid.
                return this.targetCubes[UnityEngine.Random.Range(0, this.targetCubes.Count)];
            }

            return null;
        }

        private void DeliverPowerUp()
        {
            // A null active group makes ChooseSpawnCube return null, which ends the delivery
            // below.
            var targetScoringCube = this.ChooseSpawnCube(gameManager.ActiveGroup);
            // If no cube qualifies, this power-up is dropped, and the offset has already advanced
            // a full interval.
            if (targetScoringCube == null)
            {
                return;
            }
            // The item drops in from 10 units above its target cube.
            var spawnPoint = targetScoringCube.transform.position + new Vector3(0f, 10f, 0f);
            // Each case instantiates its prefab, points it at the target cube and spawn point, and
            // registers it with AddCleanUpObject for level cleanup. Only the time warp and the
            // bomb get a level callback.
            switch (this.nextType)
            {
            case PowerUpType.TimeWarp:
                var timeWarp = GameObject.Instantiate(timeWarpPrefab).GetComponent<TimeWarpPowerUpItem>();
                // Empty in this class; subclasses override it to react when a time warp finishes.
                timeWarp.LevelCallback = this.OnTimewarpCompleted;
                timeWarp.TargetCube = targetScoringCube;
                timeWarp.SpawnPoint = spawnPoint;
                timeWarp.transform.position = spawnPoint;
                this.AddCleanUpObject(timeWarp.gameObject);
                break;
            case PowerUpType.Bomb:
                var bomb = GameObject.Instantiate(bombPrefab).GetComponent<BombPowerUpItem>();
                // When the bomb finishes, the enemies are cleared across every current group.
                bomb.LevelCallback = this.OnEnemiesExplodedComplete;
                bomb.TargetCube = targetScoringCube;
                bomb.SpawnPoint = spawnPoint;
                bomb.transform.position = spawnPoint;
                this.AddCleanUpObject(bomb.gameObject);
                break;
            case PowerUpType.Firework:
                var firework = GameObject.Instantiate(this.fireworkPrefab).GetComponent<FireworkPowerUpItem>();
                firework.TargetCube = targetScoringCube;
                firework.SpawnPoint = spawnPoint;
                firework.transform.position = spawnPoint;
                this.AddCleanUpObject(firework.gameObject);
                break;
            default:
                break;
            }
            
        }

        protected virtual void OnTimewarpCompleted()
        {
        }

        protected virtual void OnEnemiesExplodedComplete()
        {
            // Covers every current cube group, not only the active one.
            var groups = gameManager.GetCurrentCubeGroups();
            for (int i = 0; i < groups.Count; i++)
            {
                CubeGroup group = groups[i];
                for (int j = 0; j < group.Count; j++)
                {
                    var cube = group[j];
                    // Only bit 1 of Occupant survives; all other bits are cleared.
                    var isJumperHereAndExploded = (cube.Occupant & (int)CubeOccupantType.Jumper) == (int)CubeOccupantType.Jumper;
                    cube.Occupant = isJumperHereAndExploded ? (int)CubeOccupantType.Jumper : (int)CubeOccupantType.None;
                    // Each of the four sides is checked; missing barriers and barriers that are
                    // not rascal guards are left alone.
                    this.CheckIfBarrierNeedsToExplode(cube.TopRightBarrier);
                    this.CheckIfBarrierNeedsToExplode(cube.TopLeftBarrier);
                    this.CheckIfBarrierNeedsToExplode(cube.BottomRightBarrier);
                    this.CheckIfBarrierNeedsToExplode(cube.BottomLeftBarrier);
                }
            }

            // Resets the rascal tally to match the cleared occupants.
            gameManager.RascalCount = 0;
            // The coroutine runs on this component, so it stops if the object is destroyed or
            // deactivated before the delay ends.
            StartCoroutine(WaitToRespawnEnemies());
        }

        private void CheckIfBarrierNeedsToExplode(CubeBarrierMainController barrier)
        {
            if (barrier != null && barrier.IsRascalGuard)
            {
                barrier.Explode();
            }
        }

        private IEnumerator WaitToRespawnEnemies()
        {
            // Enemies return 3.5 seconds later, and only if the level has not been won in the
            // meantime.
            yield return new WaitForSeconds(3.5f);
            if (!this.CheckIfGoalIsComplete())
            {
                // The triggers are cleared before the bomber spawns; subclasses that override
                // SpawnFloatingBomber with an empty body bring back no bomber here.
                this.gameManager.ClearSlinkSpawnTrigger();
                this.gameManager.ClearElectronSpawnTrigger();
                this.SpawnFloatingBomber();
            }
        }
    }
}
