namespace CubeJumper.Scripts.Constants
{
   /// <summary>
   /// the constants associated with the Atom
   /// </summary>
   public class AtomToken
   {
      /// <summary>
      /// Path to the prefab
      /// </summary>
      public const string PrefabPath = "Atom";

      /// <summary>
      /// Name of the focused look animation
      /// </summary>
      public const string FocusedLookAnimationName = "FocusedLook";

      /// <summary>
      /// Name of the laugh animation
      /// </summary>
      public const string LaughAnimationName = "Laugh";

      /// <summary>
      /// Name of the shock animation
      /// </summary>
      public const string ShockAnimationName = "Shock";
      
      /// <summary>
      /// Path to the electron particle prefab
      /// </summary>
      public const string ElectronParticlePrefabPath = "ElectronParticle";

      /// <summary>
      /// Lightning spawn point object, under the hierarchy in the prefab
      /// </summary>
      public const string LightingSpawnName = "LightningSpawn";
   }

}
