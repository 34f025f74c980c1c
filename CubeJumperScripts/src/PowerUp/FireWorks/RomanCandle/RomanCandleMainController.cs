/*
 * Caches a candle's body, flight behaviour and particles so the launcher can reach
 * flightController after instantiating it.
 */
using UnityEngine;

namespace CubeJumper.Scripts.PowerUp.FireWorks.RomanCandle
{
	public class RomanCandleMainController : MonoBehaviour
	{
		public Rigidbody rb;
		public RomanCandleFlightBehaviour flightController;
		public ParticleSystem Trail;
		
		private void Awake()
		{
			rb = GetComponent<Rigidbody>();
			flightController = GetComponent<RomanCandleFlightBehaviour>();
			Trail = GetComponent<ParticleSystem>();
		}
	}
}
