// Stand-in for the lightning asset (DigitalRuby.ThunderAndLightning): nothing is drawn; the
// scripts keep their settings and count the bolts asked of them. Not the asset's code.
using UnityEngine;

namespace DigitalRuby.ThunderAndLightning
{
    public class LightningFieldScript : MonoBehaviour
    {
        public Bounds FieldBounds;
        public int BoltsCreated { get; private set; }

        protected virtual void Update()
        {
            if (enabled) BoltsCreated++;
        }
    }

    public class LightningMeshSurfaceScript : MonoBehaviour
    {
        public int BoltsTriggered { get; private set; }
        public float LastDuration { get; private set; }

        public void Trigger(float duration)
        {
            BoltsTriggered++;
            LastDuration = duration;
        }
    }
}
