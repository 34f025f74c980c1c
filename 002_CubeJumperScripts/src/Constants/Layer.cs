namespace CubeJumper.Scripts.Constants
{
    /// <summary>
    /// Value must equal the layer index set in Unity's tag and layer settings.
    /// </summary>
    public enum Layer
    {
        BlackholeSingularityPlane = 16
    }
}
