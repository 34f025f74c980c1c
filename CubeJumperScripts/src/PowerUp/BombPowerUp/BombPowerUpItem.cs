/*
 * Bomb pickup: when collected, it hands its LevelCallback to the BombPowerUpMainController on the
 * same object and activates it.
 */
namespace CubeJumper.Scripts.PowerUp.BombPowerUp
{
    public class BombPowerUpItem : BasePowerUpItem
    {
        private BombPowerUpMainController mainController;

        protected override void Awake()
        {
            base.Awake();
            mainController = GetComponent<BombPowerUpMainController>();

        }

        protected override void Trigger()
        {
            mainController.LevelCallback = LevelCallback;
            mainController.Activate();
        }
    }
}
