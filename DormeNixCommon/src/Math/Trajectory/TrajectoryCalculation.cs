/*
 * Ballistic helpers that treat force as a launch velocity under Physics.gravity, with no drag.
 * They predict positions, flight time, apex height and the landing point at launch height. They
 * also solve for the velocity that reaches a target in a given time, and find the first collider
 * along the arc by casting rays between samples. Flight time assumes gravity.y is negative.
 */
using UnityEngine;

namespace DormeNix.Common.Math.Trajectory
{
    public static class TrajectoryCalculation
    {
        public static float FlightTime(Vector3 force)
        {
            // Time to rise and fall back to launch height. With gravity.y -9.81 and force.y 10,
            // this gives 2 × 10/9.81, about 2.04 s. A zero or downward force.y gives zero or a
            // negative time.
            float airtime = -force.y / Physics.gravity.y;
            airtime *= 2;
            return airtime;
        }
        public static float FlightTime(Vector3 force, Vector3 point, Vector3 target)
        {

            Vector3 direction = new Vector3(force.x, 0, force.z);
            Vector3 delta = point - target;
            delta.y = 0;
            float AirTime = FlightTime(force);
            float planeSpeed = direction.magnitude * AirTime;
            // Example: a horizontal speed of 5 and a flight time of 2 give planeSpeed 10. A target
            // 5 away gives a scalar of 0.5, so the result is 1 s.
            float scalar = (delta.magnitude / planeSpeed);
            if (planeSpeed == 0 || delta.magnitude == 0)
                return 0;
            return AirTime * scalar;
        }

        public static Vector3 GetForce(Vector3 point, Vector3 target, float time)
        {
            float disX = target.x - point.x;
            float disZ = target.z - point.z;
            // Horizontal parts are displacement over time; the vertical part adds back the drop
            // gravity causes. Example: from the origin to (10, 0, 0) in 2 s with gravity.y -9.81
            // gives (5, 9.81, 0).
            float Y = (target.y + .5f * (Physics.gravity.y * -1) * time * time - point.y) / time;
            disX /= time;
            disZ /= time;
            return new Vector3(disX, Y, disZ);
        }

        public static Vector3 GetTarget(Vector3 force, Vector3 point)
        {
            float totalTime = FlightTime(force);
            Vector3 end = new Vector3(point.x + (force.x * totalTime), point.y, point.z + (force.z * totalTime));

            return end;
        }

        public static float GetMaxHeight(Vector3 force)
        {
            // The apex comes at half the flight time, so this is the rise above the launch point,
            // about 5.1 for force.y 10.
            float t = FlightTime(force) * 0.5f;
            float y = (force.y * t) + (Physics.gravity.y * (t * t) * 0.5f);
            return y;
        }

        public static Vector3 GetPoint(Vector3 force, Vector3 point, float time)
        {
            float y = (force.y * time) + (Physics.gravity.y * (time * time) * 0.5f);
            y += point.y;
            Vector3 pureForce = new Vector3(force.x, 0, force.z);
            Vector3 nextPos = new Vector3(point.x, point.y, point.z);
            nextPos.x += time * pureForce.x;
            nextPos.z += time * pureForce.z;
            nextPos.y = y;
            return nextPos;
        }

        public static void GetPoint(Vector3 force, Vector3 point, float time, ref Vector3 position)
        {
            float y = (force.y * time) + (Physics.gravity.y * (time * time) * 0.5f);
            y += point.y;
            position.x = point.x;
            position.y = point.y;
            position.z = point.z;
            position.x += time * force.x;
            position.z += time * force.z;
            position.y = y;
        }

        public static bool GetImpactPoint(Vector3 force, Vector3 point, out Vector3 hitPoint, float Maxtime = 10)
        {
            // The cast count is truncated from Maxtime. A Maxtime below 1 gives no casts and
            // returns false, while 2.5 gives 100 steps of 0.025 s each.
            int iterations = ((int)Maxtime) * 50;//sample 50 times/second, from our starts to a forced stop 
            for (int i = 1; i < iterations; i++)
            {
                if (Maxtime == 0)
                {
                    hitPoint = point;
                    return true;
                }

                float t = i * (Maxtime / iterations);

                // Each sample casts to the next sample, so the rays follow the arc; a millimetre
                // past it, so a landing on the next sample itself is not lost to rounding.
                Vector3 sample = GetPoint(force, point, t);
                Vector3 step = GetPoint(force, point, t + (Maxtime / iterations)) - sample;

                RaycastHit hit;
                if (Physics.Raycast(sample, step, out hit, step.magnitude + 0.001f))
                {
                    hitPoint = hit.point;
                    return true;
                }
            }

            hitPoint = point;
            return false;
        }
    }
}
