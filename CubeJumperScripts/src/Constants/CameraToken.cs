namespace CubeJumper.Scripts.Constants
{
   /// <summary>
   /// Camera tokens
   /// </summary>
   public class CameraToken
   {
      /// <summary>
      /// Alpha value in the shader
      /// </summary>
      public const string ShaderAlphaProperty = "_ALPHA";

      /// <summary>
      /// position value in the shader
      /// </summary>
      public const string ShaderPositionProperty = "_Position";

      /// <summary>
      /// Min value in the shader
      /// </summary>
      public const string ShaderMinProperty = "_Min";

      /// <summary>
      /// Max value in the shader
      /// </summary>
      public const string ShaderMaxProperty = "_Max";

      /// <summary>
      /// Whether or not to use the global shader variable or the current attached to it
      /// </summary>
      public const string ShaderUseGlobalProperty = "useGlobal";
   }

}
