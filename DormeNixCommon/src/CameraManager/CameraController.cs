/*
 * Gives each component type one lazily cached instance. The first read of Instance searches the
 * scene, and if no T is found it creates a new GameObject with T attached.
 */
using UnityEngine;

namespace DormeNix.Common.CameraManager {
    public class CameraController<T> : MonoBehaviour where T : Component
    {
        static T instance;
        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                    if (instance == null)
                    {
                        GameObject obj = new GameObject();
                        instance = obj.AddComponent<T>();
                    }
                }
                return instance;
            }
        }
    }

}
