/*
 * Time warp effect run as a three phase state machine on unscaled time: it slows the game to a
 * fifth of its speed, holds, then ramps back and calls OnComplete. It listens for pause events, so
 * a pause freezes its clock and an unpause restores the slowed speed. Destroying it asks the game
 * manager to resume the time scale.
 */
using System;
using DormeNix.Common;
using DormeNix.Common.Events;
using DormeNix.Common.GameManager;
using UnityEngine;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.PowerUp.TimeWarp
{
	public class TimeWarpController : BasePowerUpBehaviour
	{
		public float totalTime = 10; // Total time power up lasts for.

		private float time;

		private enum state
		{
			SlowDown,
			Active,
			SpeedUp
		}

		private state CurrentState;

		private float startTimeScale;

		private bool isPaused;

		private Guid pauseEventToken;

		private Guid unPauseEventToken;

		private void Awake()
		{
			// Update does not run while the component is disabled, so no phase advances before
			// something enables it.
			enabled = false;

			isPaused = false;

			pauseEventToken = EventManager.Subscribe(EventKey.PauseEvent, OnPauseEvent);
			unPauseEventToken = EventManager.Subscribe(EventKey.UnPauseEvent, OnUnPauseEvent);
		}

		private void OnDestroy()
		{
			CubeJumperGameManager.Instance.ResumeTimeScale();
			
			EventManager.UnSubscribe(EventKey.PauseEvent, pauseEventToken);
			EventManager.UnSubscribe(EventKey.UnPauseEvent, unPauseEventToken);
		}

		private void OnPauseEvent()
		{
			isPaused = true;
		}

		private void OnUnPauseEvent()
		{
			isPaused = false;
			// The resume brought back the level's speed; a warp in its hold phase slows it again.
			if (enabled && CurrentState == state.Active)
			{
				Time.timeScale = 0.2f * startTimeScale;
			}
		}

		protected override void ActivatePowerUp()
		{
			time = 0f;
			startTimeScale = Time.timeScale;

			CurrentState = state.SlowDown;
		}

		private void Update()
		{
			if(isPaused)
				return;

			switch (CurrentState)
			{
				case state.SlowDown:
					SlowDown();
					break;
				case state.Active:
					Active();
					break;
				case state.SpeedUp:
					SpeedUp();
					break;
			}
		}

		void SlowDown()
		{
			var per = percent(0.2f);

			Time.timeScale = Mathf.Lerp(startTimeScale, 0.2f * startTimeScale, per);

			if (per == 1f)
			{
				DormeNix.Common.CameraManager.CameraController<CubeJumperCameraController>.Instance.Rumble(totalTime * 0.2f, 0.5f);
				
				CurrentState = state.Active;
				// Each phase restarts the clock, so it measures only its own length.
				time = 0f;
			}
		}

		void SpeedUp()
		{
			var per = percent(0.2f);

			Time.timeScale = Mathf.Lerp(0.2f * startTimeScale, startTimeScale, per);

			if (per == 1f)
			{
				CubeJumperGameManager.Instance.ResumeTimeScale();
				
				OnComplete();
			}
		}

		void Active()
		{
			var per = percent(0.6f);

			if (per == 1f)
			{
				CurrentState = state.SpeedUp;
				time = 0f;
			}
		}

		/// <summary>
		/// Advances the phase clock by real time and returns the fraction done of max times
		/// totalTime, so it should be called once per frame. Example: totalTime 10 gives 2 s
		/// slowing, 6 s holding and 2 s ramping back, 10 real seconds in all whatever the time
		/// scale. A totalTime of 0 makes each phase end on its first frame.
		/// </summary>
		float percent(float max)
		{
			var atime = max * totalTime;
			
			time += Time.unscaledDeltaTime;
			
			float per = Mathf.Clamp01(time / atime);

			return per;
		}
	}
}
