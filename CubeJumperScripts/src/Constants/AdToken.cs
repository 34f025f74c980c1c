namespace CubeJumper.Scripts.Constants
{
   /// <summary>
   /// The token that stores the game ids for the Unity placement system and
   /// the Android/IOS unity placement ids
   /// </summary>
   public class AdToken
   {
      public const string IOS = "YOUR_IOS_GAME_ID";
      public const string Android = "YOUR_ANDROID_GAME_ID";
      public const string rewardVideo = "rewardedVideo";
   }
}
