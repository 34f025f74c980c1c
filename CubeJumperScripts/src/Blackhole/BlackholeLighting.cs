using DigitalRuby.ThunderAndLightning;

namespace CubeJumper.Scripts.Blackhole
{
   /// <summary>
   /// Controls the lighting around a blackhole
   /// </summary>
   public class BlackholeLighting : LightningFieldScript
   {
      /// <summary>
      /// Updates the position of the field bounds
      /// </summary>
      protected override void Update()
      {
         // Runs the lightning update first, then moves the field bounds onto the black hole, which
         // may itself be moving.
         base.Update();

         FieldBounds.center = transform.position;
      }

   }
}
