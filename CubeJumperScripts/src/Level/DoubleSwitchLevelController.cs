/*
 * Runs the double-switch level, where two buttons each turn a wheel of cube groups. After either
 * wheel finishes, it rebuilds the traveling platform's two-way route from the groups that are now
 * connecting on each wheel, and retargets the connecting springboard. It also sets a fixed
 * 240-second timer and unlocks the level's achievement.
 */
namespace CubeJumper.Scripts.Level
{
	using System.Collections.Generic;
	using System.Xml.Serialization;
	using CubeJumper.Scripts.Cube;
	using CubeJumper.Scripts.LevelXml;
	using DoubleSwitch;
    using DormeNix.Common.GameManager;
	using UnityEngine;

	public class DoubleSwitchLevelController : PowerUpLevelController
	{
		[SerializeField]
		private PushButtonPlatformController verticalWheelButton;
		
		[SerializeField]
		private PushButtonPlatformController horizontalWheelButton;
		
        [SerializeField]
		private SpringboardPlatformController verticalConnectingSpringboard;

		[SerializeField]
		private TravelingPlatformController travelingPlatform;

		[SerializeField]
		private Transform[] travelPath;

		/// <summary>
		/// Indexed by the vertical wheel's ConnectingIndex, so the array holds the two groups that
		/// wheel alternates between.
		/// </summary>
		[SerializeField]
		private CubeGroup[] verticalGroups;

		/// <summary>
		/// Indexed by the horizontal wheel's ConnectingIndex, the same way as verticalGroups.
		/// </summary>
		[SerializeField]
		private CubeGroup[] horizontalGroups;

		[SerializeField]
		private CubeGroup masterCubeGroup;

		private VerticalWheelRotationBehaviour verticalWheelBehaviour;
		private HorizontalWheelRotationBehaviour horizontalWheelBehaviour;

		protected override void Awake()
		{
			base.Awake();
			this.verticalWheelBehaviour = this.GetComponent<VerticalWheelRotationBehaviour>();
			this.horizontalWheelBehaviour = this.GetComponent<HorizontalWheelRotationBehaviour>();
			// Each wheel button turns its own wheel.
			this.verticalWheelButton.SetPressedAction(this.verticalWheelBehaviour.StartBehaviour);
			this.horizontalWheelButton.SetPressedAction(this.horizontalWheelBehaviour.StartBehaviour);
		}

		public override void SetAndStartTimer()
		{
			// A fixed 240-second limit. previousUpdateTime is set equal to the remaining time, so
			// the last recorded time starts at the full limit.
			this.TimeRemaining = this.TotalTimeAllowed = 240.0f;
			this.previousUpdateTime = this.TimeRemaining;
			this.hasTimerStarted = true;
			this.isTimerAlive = true;
		}

		/// <summary>
		/// Both wheel completions rebuild the route and the springboard targets, because either
		/// wheel changes which groups connect.
		/// </summary>
		internal void OnHorizontalWheelRotateComplete()
		{
			this.SetUpTravelingPlatformPath();
			this.RemapSpringboard();
		}

		internal void OnVerticalWheelRotateComplete()
		{
			this.SetUpTravelingPlatformPath();
			this.RemapSpringboard();
		}

		private void RemapSpringboard()
		{
			this.verticalConnectingSpringboard.TargetCubes.Clear();
			// The springboard targets master cube 32 and the first cube of whichever vertical
			// group is now connecting.
			this.verticalConnectingSpringboard.TargetCubes.Add(this.masterCubeGroup[32]);
			this.verticalConnectingSpringboard.TargetCubes.Add(this.verticalGroups[this.verticalWheelBehaviour.ConnectingIndex][0]);
		}

		private void SetUpTravelingPlatformPath()
		{
			// pathOne runs from travelPath[3], at cube 21 of the connecting horizontal group, to
			// travelPath[0], at cube 18 of the connecting vertical group, with handles 2 then 1.
			TravelingPlatformPath pathOne = new TravelingPlatformPath();
			pathOne.HandleOne = this.travelPath[2].position;
			pathOne.HandleTwo = this.travelPath[1].position;
			pathOne.Source = new TravelingPlatformDestination
			{
				Position = this.travelPath[3].position,
				Targets = new List<PlatformCubeTarget>
					{
						new PlatformCubeTarget
						{
							// Groups are referenced by object name, so the path follows whichever
							// horizontal group currently holds the connecting index.
							Group = this.horizontalGroups[this.horizontalWheelBehaviour.ConnectingIndex].name,
							CubeIndex = 21,
							Mapping = Constants.MappingType.TopRight
						}
					}
			};

			pathOne.Target = new TravelingPlatformDestination
			{
				Position = this.travelPath[0].position,
				Targets = new List<PlatformCubeTarget>
					{
						new PlatformCubeTarget
						{
							Group = this.verticalGroups[this.verticalWheelBehaviour.ConnectingIndex].name,
							CubeIndex = 18,
							Mapping = Constants.MappingType.TopRight
						}
					}
			};
			
			// pathTwo is the exact reverse of pathOne: the source and target are swapped and the
			// handle order is flipped, so both directions trace the same curve.
			TravelingPlatformPath pathTwo = new TravelingPlatformPath();
			pathTwo.HandleOne = this.travelPath[1].position;
			pathTwo.HandleTwo = this.travelPath[2].position;
			pathTwo.Source = new TravelingPlatformDestination
			{
				Position = this.travelPath[0].position,
				Targets = new List<PlatformCubeTarget>
					{
						new PlatformCubeTarget
						{
							Group = this.verticalGroups[this.verticalWheelBehaviour.ConnectingIndex].name,
							CubeIndex = 18,
							Mapping = Constants.MappingType.TopRight
						}
					}
			};

			pathTwo.Target = new TravelingPlatformDestination
			{
				Position = this.travelPath[3].position,
				Targets = new List<PlatformCubeTarget>
					{
						new PlatformCubeTarget
						{
							Group = this.horizontalGroups[this.horizontalWheelBehaviour.ConnectingIndex].name,
							CubeIndex = 21,
							Mapping = Constants.MappingType.TopRight
						}
					}
			};
			
			// Both directions are handed over together, rebuilt from the current connecting
			// indices each time a wheel finishes.
			this.travelingPlatform.AddDestinations(new List<TravelingPlatformPath>
				{
					pathOne,
					pathTwo
				}, false);
		}

		public override void UpdateAchievementProgress()
		{
			// Unlocks only when the player is signed in and the achievement is not yet unlocked.
			if (this.gameManager.AchievementsService.IsSignedIn && this.gameManager.AchievementsService.CheckIfAchievementIsUnlocked(Constants.AchievementToken.DoubleSwitchLevel) == false)
			{
				this.gameManager.AchievementsService.UnlockAchievement(Constants.AchievementToken.DoubleSwitchLevel);
			}
		}
	}
}
