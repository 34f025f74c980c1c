/*
 * Reuses GameObjects under a string index. LoadPrefab stores an inactive template and a stack for
 * that index. Get pops a recycled object or clones the template. Recycle, or PoolComponent.Recycle
 * through its stack reference, deactivates the object and pushes it back. Objects handed out come
 * back inactive, so the caller activates them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DormeNix.Common.Optimized
{
    public class ObjectPooler
    {
        Dictionary<string, Stack<GameObject>> pool;
        Dictionary<string, GameObject> prefabs;
        
        public void Awake()
        {

        }

        public ObjectPooler()
        {
            pool = new Dictionary<string, Stack<GameObject>>();
            prefabs = new Dictionary<string, GameObject>();
        }

        public void LoadPrefab(string index, GameObject obj)
        {
            // Adding the component and deactivating also change the caller's object; the clone
            // made from it starts inactive and becomes the template.
            PoolComponent component = obj.AddComponent<PoolComponent>();
            obj.SetActive(false);
            GameObject prefab = UnityEngine.Object.Instantiate(obj);
            // From here on the template's component receives Index and the stack, not the caller's
            // component.
            component = prefab.GetComponent<PoolComponent>();
            component.Index = index;

            // Loading an index again destroys and replaces the template but keeps the existing
            // stack and the objects already in it.
            if (!prefabs.ContainsKey(index))
                prefabs.Add(index, prefab);
            else
            {
                UnityEngine.Object.Destroy(prefabs[index]);
                prefabs[index] = prefab;
            }
            if (!pool.ContainsKey(index))
                pool.Add(index, new Stack<GameObject>());
            component.PoolReference = pool[index];
        }

        public void LoadPrefab(PoolComponent poolObject)
        {
            LoadPrefab(poolObject.Index, poolObject.gameObject);
        }

        public GameObject Get(string index)
        {
            // An index that was never loaded throws KeyNotFoundException here.
            Stack<GameObject> stack = pool[index];
            if (stack.Count > 0)
                return stack.Pop();
            return GenerateObject(index);
        }
        private GameObject GenerateObject(string index)
        {
            Stack<GameObject> stack = null;
            if (pool.ContainsKey(index))
                stack = pool[index];
            else return null;

            if (!prefabs.ContainsKey(index))
                return null;
            GameObject generatedObject = UnityEngine.Object.Instantiate(prefabs[index]);
            var component = generatedObject.GetComponent<PoolComponent>();
            // Each clone is pointed at its pool's stack explicitly.
            component.PoolReference = pool[component.Index];
            return generatedObject;
        }

        public void Recycle(GameObject go)
        {
            go.SetActive(false);
            pool[go.GetComponent<PoolComponent>().Index].Push(go);
        }

        public void Clear()
        {
            foreach (KeyValuePair<string, Stack<GameObject>> stacks in pool)
            {
                GameObject go = null;
                while (stacks.Value.Count > 0)
                {
                    go = stacks.Value.Pop();
                    // Unity's null check also skips pooled objects already destroyed elsewhere.
                    if (go != null)
                        UnityEngine.Object.Destroy(go);
                }
            }
            foreach (KeyValuePair<string, GameObject> prefab in prefabs)
                UnityEngine.Object.Destroy(prefab.Value);
            // Objects still handed out stay alive, and their stack reference points at a stack
            // that is no longer in the pool.
            prefabs.Clear();
            pool.Clear();
        }
    }
}
