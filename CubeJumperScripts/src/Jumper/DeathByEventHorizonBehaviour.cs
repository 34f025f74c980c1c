/*
 * Handles the jumper being swallowed by the black hole: if a resource name is set, a destructible
 * copy scaled like the jumper is spawned at the black hole and exploded; then the fall and this
 * behaviour are switched off, the black hole is marked as having consumed the jumper, the jumper
 * is hidden, a sound plays, a life is lost and the controller is told the death is complete.
 */
using CubeJumper.Scripts.Blackhole;
using DormeNix.Common.GameManager;
using UnityEngine;

namespace CubeJumper.Scripts.Jumper
{
	public class DeathByEventHorizonBehaviour : EventHorizonBehaviour
	{
		private Renderer meshRenderer;
		private JumperMainController main;
		private EventHorizonFallBehaviour fallBehaviour;

		protected override void Awake()
		{
			base.Awake();

			main = GetComponent<JumperMainController>();
			fallBehaviour = GetComponent<EventHorizonFallBehaviour>();
			meshRenderer = GetComponent<Renderer>();
		}

		protected override void GetConsumedByBlackhole()
		{
			if(!string.IsNullOrEmpty(ResourceName))
			{
				var resourceObject = Resources.Load(ResourceName);
				var destructableObject = (GameObject.Instantiate(resourceObject) as GameObject).GetComponent<DestructableItem>();
				destructableObject.transform.position = blackhole.transform.position;
				destructableObject.transform.localScale = transform.localScale;
				destructableObject.enabled = true;
				destructableObject.Explode();
			}
			fallBehaviour.enabled = false;
			enabled = false;
			blackhole.HasJumperBeenConsumed = true;
			meshRenderer.enabled = false;
			GameManagerController<CubeJumperGameManager>.Instance.PlayAudio(main.AudioSources[3], 1f);
			GameManagerController<CubeJumperGameManager>.Instance.Lives--;
			main.OnDeathComplete();
		}
	}
}
