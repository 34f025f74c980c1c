namespace CubeJumper.Scripts.Constants
{
   /// <summary>
   /// Stores references to objects associated with BlackHoles
   /// </summary>
   public class BlackholeToken
   {
      /// <summary>
      /// The name of the black hole game object
      /// </summary>
      public const string GameObjectName = "BlackHole";

      /// <summary>
      /// The outer event horizon object attached to the blackhole
      /// </summary>
      public const string OuterEventHorizonName = "OuterEventHorizon";

      /// <summary>
      /// The inner event horizon attached to the blackhole
      /// </summary>
      public const string InnerEventHorizonName = "InnerEventHorizon";

      /// <summary>
      /// The black hole particle resource
      /// </summary>
      public const string BlackholeParticleName = "BlackHoleParticle";

      /// <summary>
      /// Singularity plane that destroys the jumper
      /// </summary>
      public const string SingularityPlaneName = "SingularityPlane";

      /// <summary>
      /// Black hole arm resource
      /// </summary>
      public const string BlackholeArmName = "BlackHoleArm";

      /// <summary>
      /// Blackhole staircase name for flight plan links
      /// </summary>
      public const string BlackholeStaircaseGroupName = "BlackholeStaircaseGroup";

      /// <summary>
      /// Property to grab for shaders
      /// </summary>
      public const string HighYShaderProperty = "_HiY";

      /// <summary>
      /// Property to grab for shaders
      /// </summary>
      public const string LowYShaderProperty = "_LoY";

      /// <summary>
      /// Flight name pattern for locating a linked flight allowing the jumper
      /// to move vertically in a black hole
      /// </summary>
      public const string FlightNamePattern = "Flight.{0}";

   }
}
