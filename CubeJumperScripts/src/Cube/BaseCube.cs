/*
 * Base MonoBehaviour for cubes, holding links to four diagonal neighbours, the cube's group and
 * type, and an occupant value whose setter calls the OnOccupantChanged hook. Start clears the
 * occupant and numbers the cube from a static counter. OnCollisionEnter sorts collisions by layer
 * or object name and forwards them to virtual hooks for subclasses to override. The static
 * SetupBarrier places a barrier prefab halfway between a cube's active target and a void position,
 * facing the cube.
 */
using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.Cube.Behaviours;
using UnityEngine;

namespace CubeJumper.Scripts.Cube
{
    public class BaseCube : MonoBehaviour
    {
        public GameObject ActiveTarget;
        public Renderer sideRenderer;
        public Renderer topRenderer;

        public BaseCube TopRight;
        public BaseCube TopLeft;
        public BaseCube BottomLeft;
        public BaseCube BottomRight;
        /// <summary>
        /// Other code tests this with a bitwise AND against CubeOccupantType values, so it holds
        /// combined flags. A value of 0 means nothing occupies the cube.
        /// </summary>
        private int occupant;

        public CubeGroup Group;

        public CubeType JumperCubeType;

        private static int CubeCount;

        public enum CubeType
        {
            ScoringCube,
            MenuCube,
            PushButton,
            TravelingPlatform,
            SpringBoard,
            NeverEnding,
            Void,
            Bonus
        }

        public bool IsActive { get; set; }
        public int CubeIndex { get; protected set; }

        /// <summary>
        /// The setter calls OnOccupantChanged on every write, even when the value has not changed,
        /// so subclasses also react to the reset in Start.
        /// </summary>
        public int Occupant
        {
            get { return occupant; }
            set
            {
                occupant = value;
                OnOccupantChanged();
            }
        }
        protected virtual void Start()
        {
            Occupant = 0;
            // Indices start at 1, so 0 means no cube. They follow the order in which Start runs
            // and keep rising across scene loads because the counter is static.
            CubeIndex = ++CubeCount;
        }

        protected virtual void Awake()
        {
            
        }

        protected virtual void OnOccupantChanged()
        {
        }

        /// <summary>
        /// Copies the renderer's current overrides into the caller's block, so a later SetColor
        /// adds to them instead of wiping them. The object must carry a Renderer.
        /// </summary>
        protected Renderer GetRendererAndPropertyBlock(GameObject gameObject, MaterialPropertyBlock propertyBlock)
        {
            var renderer = gameObject.GetComponent<Renderer>();
            renderer.GetPropertyBlock(propertyBlock);

            return renderer;
        }
        protected virtual void LateUpdate()
        {
        }

        public virtual void OnCollisionEnter(Collision collisionObject)
        {
            if (collisionObject != null && collisionObject.collider != null)
            {
                // The Jumper layer is treated as the jumper and layer 20 as a firework piece; a
                // rascal on the Jumper layer takes the jumper branch.
                if (collisionObject.gameObject.layer == (int)Layer.Jumper)
                {
                    OnCollisionWithJumper(collisionObject.collider.gameObject);
                }
                else if (collisionObject.gameObject.name == RascalToken.GameObjectName)
                {
                    OnCollisionWithRascal();
                }

                // This is a separate if rather than an else, so a rascal on layer 20 runs both the
                // rascal hook and the firework hook.
                if (collisionObject.gameObject.layer == 20)
                {
                    OnCollisionWithFireworkPiece();
                }
            }
        }

        protected virtual void OnCollisionWithJumper(GameObject jumper)
        {

        }

        protected virtual void OnCollisionWithRascal()
        {
           
        }

        protected virtual void OnCollisionWithSlinky()
        {
           
        }


        protected virtual void OnCollisionWithFireworkPiece()
        {
            
        }

        public static CubeBarrierMainController SetupBarrier(GameObject resource, BaseCube cube,  Vector3 voidPosition  )
        {
            // A null cube returns null before anything is created. ActiveTarget must be set.
            if (cube == null) return null;

            var barrier = Instantiate(resource);
            barrier.transform.parent = cube.transform;
            var position = cube.ActiveTarget.transform.position;
            // Uses the target's height so the barrier stands level. For example, target (0,1,0)
            // and void (2,5,0) give a midpoint of (1,1,0) and a forward of (-1,0,0).
            voidPosition = new Vector3(voidPosition.x, position.y, voidPosition.z);
            barrier.transform.position = Vector3.Lerp(position, voidPosition, .5f);
            var direction = (position - voidPosition).normalized;
            barrier.transform.forward = direction;

            return barrier.GetComponent<CubeBarrierMainController>();
        }
    }
}
