/*
 * Shared enums and a collision-handler interface for the lightning effect: the custom-transform
 * lifecycle states, the camera modes, and whether bolt quality follows the script or the quality
 * setting.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DigitalRuby.ThunderAndLightning
{
    public enum LightningCustomTransformState { Started, Executing, Ended };

    public interface ICollisionHandler
    {
        void HandleCollision(GameObject obj, List<ParticleCollisionEvent> collision, int collisionCount);
    }

    public enum CameraMode { Auto, Perspective, OrthographicXY, OrthographicXZ, Unknown };
    public enum LightningBoltQualitySetting { UseScript, LimitToQualitySetting };
}
