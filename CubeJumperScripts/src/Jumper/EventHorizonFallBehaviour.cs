/*
 * Runs the void-cube jump and switches on the event horizon behaviour once the flip completes,
 * unless already enabled.
 */
namespace CubeJumper.Scripts.Jumper
{
	public class EventHorizonFallBehaviour : VoidCubeJumpBehaviour
	{
		public override void WhileUpdate()
		{
			base.WhileUpdate();

			if(hasCompletedFlip && !mainController.IsEventHorizonBehaviourEnabled)
				mainController.ActivateEventHorizonBehaviour();
		}
	}
}
