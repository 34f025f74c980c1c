/*
 * Wraps three serialized Text fields as one row of category label, level score and total score, so
 * callers work through properties instead of the Text components. Scores live only as display
 * text: setters write the int with ToString and getters parse it back, so the shown string is the
 * row's only state. Font size and level-score visibility pass straight through to the Text and its
 * GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CubeJumper.Scripts.UI
{
    /// <summary>
    /// One score row; the score getters read back the displayed text.
    /// </summary>
    public class StatisticsRow : MonoBehaviour
    {
        /// <summary>
        /// Each Text starts null and must be assigned in the Inspector, or any property that
        /// touches it throws.
        /// </summary>
        [SerializeField]
        private Text categoryText = null;

        [SerializeField]
        private Text levelScoreText = null;

        [SerializeField]
        private Text totalScoreText = null;

        public string CategoryText
        {
            get { return this.categoryText.text; }
            set { this.categoryText.text = value; }
        }

        public int LevelScore
        {
            get
            {
                // Text that is not a whole number, such as empty, reads as 0.
                var score = 0;
                if (int.TryParse(this.levelScoreText.text, out score))
                {
                    return score;
                }

                return 0;
            }

            set { this.levelScoreText.text = value.ToString(); }
        }

        public int TotalScore
        {
            get
            {
                var score = 0;
                // For example, text 1200 returns 1200, while 1,200 or blank text returns 0.
                if (int.TryParse(this.totalScoreText.text, out score))
                {
                    return score;
                }

                return 0;
            }

            set { this.totalScoreText.text = value.ToString(); }
        }

        public int LevelScoreFontSize
        {
            get
            {
                return this.levelScoreText.fontSize;
            }
            set
            {
                this.levelScoreText.fontSize = value;
            }
        }

        public int TotalScoreFontSize
        {
            get
            {
                return this.totalScoreText.fontSize;
            }
            set
            {
                this.totalScoreText.fontSize = value;
            }
        }

        /// <summary>
        /// Shows or hides the level score's GameObject.
        /// </summary>
        public bool IsLevelScoreEnabled
        {
            get
            {
                // activeSelf reads only this object's own flag, so it can be true while an
                // inactive parent still hides the text.
                return this.levelScoreText.gameObject.activeSelf;
            }
            set
            {
                this.levelScoreText.gameObject.SetActive(value);
            }
        }
    }
}
