/*
 * Holds one set of score counters and turns them into points. The total is the floor of the
 * remaining time, plus stomps times Score.RascalStomp, plus each enemy explode count times its own
 * Score constant, plus TotalCubeScore added as stored. Instances combine field by field with + and
 * -, so running totals can be built up and the gain between two snapshots taken; Clone copies a
 * snapshot. The operators and Clone each return a new object and leave their inputs unchanged.
 * TotalCubeCount and TotalCompletedCubeCount are carried along in every copy but add nothing to
 * the score.
 */
using UnityEngine;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts
{
    public class JumperScore
    {

        public int TotalCubeCount { get; set; }
        public int TotalCompletedCubeCount { get; set; }

        public int TotalCubeScore { get; set; }
        public int ElectronExplodeCount { get; set; }

        public int SlinkyExplodeCount { get; set; }

        public int PillExplodeCount { get; set; }

        public int BomberExplodeCount { get; set; }

        public int RascalExplodeCount { get; set; }

        /// <summary>
        /// Seconds left; only its whole part counts toward the score.
        /// </summary>
        public float TimeRemaining { get; set; }

        public int RascalStomp { get; set; }


        /// <summary>
        /// Sets all ten counters back to zero.
        /// </summary>
        public void ResetScore()
        {
            TotalCubeCount = 0;
            TotalCompletedCubeCount = 0;
            RascalExplodeCount = 0;
            PillExplodeCount = 0;
            ElectronExplodeCount = 0;
            SlinkyExplodeCount = 0;
            BomberExplodeCount = 0;
            TotalCubeScore = 0;
            RascalStomp = 0;
            TimeRemaining = 0f;
        }

        public int GetTimeScore()
        {
            // FloorToInt rounds down: 12.9 gives 12, and a negative difference such as -0.5 gives
            // -1.
            return Mathf.FloorToInt(TimeRemaining);
        }

        public int GetEnemyExplodeScore()
        {
            // Each count is weighted by its own constant; for example, 2 electrons and 1 pill give
            // 2 * Score.ElectronExplode + Score.PillExplode.
            return (ElectronExplodeCount * Score.ElectronExplode) + (SlinkyExplodeCount * Score.SlinkyExplode) + (PillExplodeCount * Score.PillExplode) + (RascalExplodeCount * Score.RascalExplode) + (BomberExplodeCount * Score.FloatingBomberExplode);
        }

        public int GetRascalStompScore()
        {
            return RascalStomp * Score.RascalStomp;
        }

        public int GetTotalScore()
        {
            // TotalCubeScore is already in points, so it is added without a weight.
            return GetTimeScore() + GetRascalStompScore() + GetEnemyExplodeScore() + TotalCubeScore;
        }

        public int GetTotalEnemyExplodeCount()
        {
            // An unweighted count of destroyed enemies; rascal stomps are not included.
            return RascalExplodeCount + PillExplodeCount + SlinkyExplodeCount + ElectronExplodeCount + BomberExplodeCount;
        }

        /// <summary>
        /// Both operands must be non-null. Example: 3 stomps plus 2 stomps gives a new score with
        /// 5, and time remaining of 10.5 plus 4 gives 14.5.
        /// </summary>
        public static JumperScore operator +(JumperScore j1, JumperScore j2)
        {
            return new JumperScore
            {
                TotalCubeCount = j1.TotalCubeCount + j2.TotalCubeCount,
                TotalCompletedCubeCount = j1.TotalCompletedCubeCount + j2.TotalCompletedCubeCount,
                RascalExplodeCount = j1.RascalExplodeCount + j2.RascalExplodeCount,
                PillExplodeCount = j1.PillExplodeCount + j2.PillExplodeCount,
                ElectronExplodeCount = j1.ElectronExplodeCount + j2.ElectronExplodeCount,
                SlinkyExplodeCount = j1.SlinkyExplodeCount + j2.SlinkyExplodeCount,
                BomberExplodeCount = j1.BomberExplodeCount + j2.BomberExplodeCount,
                TotalCubeScore = j1.TotalCubeScore + j2.TotalCubeScore,
                RascalStomp = j1.RascalStomp+ j2.RascalStomp,
                TimeRemaining = j1.TimeRemaining + j2.TimeRemaining
            };
        }

        /// <summary>
        /// Differences can go negative. Example: a later snapshot minus an earlier one leaves what
        /// changed in between, so TimeRemaining 40.5 minus 55 gives -14.5.
        /// </summary>
        public static JumperScore operator -(JumperScore j1, JumperScore j2) 
        {
            return new JumperScore
            {
                TotalCubeCount = j1.TotalCubeCount - j2.TotalCubeCount,
                TotalCompletedCubeCount = j1.TotalCompletedCubeCount - j2.TotalCompletedCubeCount,
                RascalExplodeCount = j1.RascalExplodeCount - j2.RascalExplodeCount,
                PillExplodeCount = j1.PillExplodeCount - j2.PillExplodeCount,
                ElectronExplodeCount = j1.ElectronExplodeCount - j2.ElectronExplodeCount,
                SlinkyExplodeCount = j1.SlinkyExplodeCount - j2.SlinkyExplodeCount,
                BomberExplodeCount = j1.BomberExplodeCount - j2.BomberExplodeCount,
                TotalCubeScore = j1.TotalCubeScore - j2.TotalCubeScore,
                RascalStomp = j1.RascalStomp - j2.RascalStomp,
                TimeRemaining = j1.TimeRemaining - j2.TimeRemaining,
            };
        }

        /// <summary>
        /// Copies all ten values into a new instance. They are all value types, so later changes to
        /// either score do not affect the other.
        /// </summary>
        public static JumperScore Clone(JumperScore score)
        {
            return new JumperScore
            {
                TotalCubeCount = score.TotalCubeCount,
                TotalCompletedCubeCount = score.TotalCompletedCubeCount,
                RascalExplodeCount = score.RascalExplodeCount,
                PillExplodeCount = score.PillExplodeCount,
                ElectronExplodeCount = score.ElectronExplodeCount,
                SlinkyExplodeCount = score.SlinkyExplodeCount,
                BomberExplodeCount = score.BomberExplodeCount,
                TotalCubeScore = score.TotalCubeScore,
                RascalStomp = score.RascalStomp,
                TimeRemaining = score.TimeRemaining
            };
        }
    }
}
