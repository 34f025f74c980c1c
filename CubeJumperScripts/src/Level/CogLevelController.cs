/*
 * Runs the cog level. When the push button is pressed, it starts the camera pan and the group
 * rotation together. It also holds the state those behaviours share: the facing flag, the audio
 * sources and the four springboard curve points. It adjusts power-up selection and scoring for
 * this level and unlocks the level's achievement.
 */
namespace CubeJumper.Scripts.Level
{
	using CogLevel;
	using CubeJumper.Scripts.Constants;
	using CubeJumper.Scripts.Cube;
	using DormeNix.Common.GameManager;
	using UnityEngine;

	public class CogLevelController : PowerUpLevelController
	{
        private const string springboardPlatformCurveName = "SpringboardPlatformCurve";
        private const string curvePointNameFormat = "Point.{0}";

		public GameObject RightHandGroup;
        public GameObject ControlGroup;
        public GameObject LeftHandGroup;
		public SpringboardPlatformController SpringboardPlatform;
		public PushButtonPlatformController PushButtonController;

		/// <summary>
		/// Set true in Awake and flipped by RotateGroupsBehaviour at the start of every rotation.
		/// </summary>
		internal bool IsOriginalFacing;
		internal AudioSource[] AudioSources;
		/// <summary>
		/// World positions captured once in Start from the child points Point.0 to Point.3 under
		/// the SpringboardPlatformCurve child, so later movement of those children is not seen.
		/// </summary>
		internal Vector3[] SpringboardPlatformCoordinates;

		private RotateGroupsBehaviour rotateGroupsBehaviour;
		private CameraPanOutBehaviour cameraPanOutBehaviour;

		protected override void Awake()
		{
			base.Awake();

			this.IsOriginalFacing = true;
			this.AudioSources = this.GetComponents<AudioSource>();
			this.rotateGroupsBehaviour = this.GetComponent<RotateGroupsBehaviour>();
			this.cameraPanOutBehaviour = this.GetComponent<CameraPanOutBehaviour>();
		}

		private void Start()
		{
			this.SpringboardPlatformCoordinates = new Vector3[4];
			Transform curve = this.transform.Find(CogLevelController.springboardPlatformCurveName);

			for (int i = 0; i < 4; i++)
			{
				// The name format yields Point.0, Point.1, Point.2 and Point.3 for i from 0 to 3.
				this.SpringboardPlatformCoordinates[i] = curve.Find(string.Format(CogLevelController.curvePointNameFormat, i)).position;
			}
		}

		public override void SetLevelDefinition<T>(T level)
		{
			base.SetLevelDefinition(level);
			// The button's press action is wired when the level definition is set, rather than in
			// Awake.
			this.PushButtonController.SetPressedAction(this.RotateLevel);
		}
		protected override void SetPowerUpParameters()
		{
			base.SetPowerUpParameters();
			this.ScoringInterval = 190;
		}

		protected override void SetNextPowerUpType()
		{
			base.SetNextPowerUpType();

			// A time-warp pick is swapped for a bomb while the active group is the control group,
			// matched by game object name.
			if (this.nextType == PowerUpType.TimeWarp
				&& this.gameManager.ActiveGroup != null
				&& this.gameManager.ActiveGroup.gameObject.name == this.ControlGroup.name)
			{
				this.nextType = PowerUpType.Bomb;
			}
		}

		private void RotateLevel()
		{
			// Both behaviours start in the same call, so the camera pans while the groups rotate.
			this.cameraPanOutBehaviour.StartBehaviour();
			this.rotateGroupsBehaviour.StartBehaviour();
		}

		public override void UpdateAchievementProgress()
		{
			// Unlocks only when the player is signed in and the achievement is not yet unlocked.
			if (this.gameManager.AchievementsService.IsSignedIn && this.gameManager.AchievementsService.CheckIfAchievementIsUnlocked(AchievementToken.CogLevel) == false)
			{
				this.gameManager.AchievementsService.UnlockAchievement(AchievementToken.CogLevel);
			}
		}
	}
}
