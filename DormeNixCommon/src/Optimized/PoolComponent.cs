/*
 * Tags a pooled GameObject with its pool index and stack, so the object can deactivate itself and
 * push itself back for reuse.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DormeNix.Common.Optimized
{
    public class PoolComponent : MonoBehaviour
    {
        public string Index;
        public Stack<GameObject> PoolReference;
        public void Recycle()
        {
            gameObject.SetActive(false);
            PoolReference.Push(this.gameObject);
        }
    }
}
