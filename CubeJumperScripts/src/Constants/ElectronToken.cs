/*
 * Resource name for the electron prefab, as a single constant.
 */
namespace CubeJumper.Scripts.Constants
{
	public class ElectronToken
	{
        public const string PrefabPath = "Atom";
	}
}
