using System.Collections.Generic;
using DormeNix.Common.Optimized;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DormeNix.Common.GameManager
{
    /// <summary>
    /// A persistent singleton manager for plain states, component-based states, and the object
    /// pool.
    /// </summary>
    public class GameManagerController<T> : MonoBehaviour where T : Component
    {
        private Stack<IState> stateManager = new Stack<IState>();

        public Stack<IState> MonoStates = new Stack<IState>();
        public int States { get { return stateManager.Count; } }

        public IState CurrentMonoState;
        /// <summary>
        /// Throws on an empty stack.
        /// </summary>
        public IState CurrentState { get { return stateManager.Peek(); } }
        private IState currentState;

        public ObjectPooler ObjectPool = new ObjectPooler();
        #region Singleton
        /// <summary>
        /// As this is a singleton "instance" controls accessing the Manager.
        /// </summary>
        private static T instance;

        /// <summary>
        /// Gets or sets the instance.
        /// </summary>
        /// <value>
        /// The instance.
        /// </value>
        public static T Instance
        {
            get
            {
                //Check if instance is already defined else find it and if it isn't in the scene create it.
                if (instance == null)
                {
                    // Returns the first T already in the scene; if there is none, one is created
                    // on a new object.
                    instance = FindObjectOfType<T>(); //As this is a singleton if this is called during the scene all objects will access this as T.
                    if (instance == null)
                    {
                        GameObject obj = new GameObject();
                        instance = obj.AddComponent<T>();
                    }

                }
                return instance;
            }
        }
        #endregion
        #region UnityFunctionality
        /// <summary>
        /// OnStart preserve the GameObject.
        /// </summary>
        public virtual void Start()
        {
            // Keeps the manager alive across scene loads, so the states and pool persist.
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Logic for updating the game over as a whole.
        /// </summary>
        public virtual void LateUpdate()
        {
        }

        public void SetState<S>() where S : IState, new()
        {
            S state = new S();
            state.EnterState();
            stateManager.Push(state);
            currentState = state;
        }

        public void SetMonoState<S>() where S : Component, IState
        {
            if (CurrentMonoState != null)
            {
                // The previous state is hidden and stays in MonoStates, so ExitMonoState can
                // bring it back.
                CurrentMonoState.SetActive(false);
            }
            GameObject go = new GameObject();
            go.name = typeof(S).Name;
            CurrentMonoState = go.AddComponent<S>();
            CurrentMonoState.EnterState();
            MonoStates.Push(CurrentMonoState);
        }

        public void ExitMonoState()
        {
            MonoStates.Pop().SetActive(false);
            // Exiting the last state leaves none current.
            if (MonoStates.Count > 0)
            {
                CurrentMonoState = MonoStates.Peek();
                CurrentMonoState.SetActive(true);
            }
            else
            {
                CurrentMonoState = null;
            }
        }

        public void ExitState()
        {
            // Exits and pops the tracked state, then resumes the one below it. Calling this with
            // no state throws.
            currentState.ExitState();
            stateManager.Pop();
            if (stateManager.Count > 0)
            {
                currentState = stateManager.Peek();
            }
            else
            {
                currentState = null;
            }
        }

        public void Pause()
        {

        }

        public void ExitGame()
        {

        }

        /// <summary>
        /// Called when the GameObject is loaded.
        /// </summary>
        public virtual void Awake()
        {
            //As this is a singleton if the static instance is null define it.
            if (instance == null)
                instance = this as T;
        }

        public void ChangeScene(string SceneName)
        {
            //First destroy all MonoBehaviours who inherit State before destroying the objects themselves.
            // Only the components are destroyed here; their GameObjects are removed when the new
            // scene loads.
            foreach (Component component in MonoStates)
            {
                Destroy(component);
            }
            MonoStates.Clear();
            CurrentMonoState = null;
            AsyncOperation operation = SceneManager.LoadSceneAsync(SceneName);

            operation.completed += OnOperationCompleted;

        }

        private void OnOperationCompleted(AsyncOperation obj)
        {
            // Unsubscribing prevents the handler from running twice if the operation object is
            // reused.
            obj.completed -= OnOperationCompleted;
            OnSceneChangeCompleted();
        }

        public virtual void OnSceneChangeCompleted()
        {

        }
        #endregion
    }
}
