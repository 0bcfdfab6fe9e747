// A stand-in for the Unity engine: box physics on the scene's active colliders, and the camera's rays.
using System;

namespace UnityEngine
{
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class Collider : Component
    {
        internal virtual Vector3 size => Vector3.one;

        // whether this box overlaps a box of size s centred at 'at' (touching is no overlap)
        internal bool overlaps(Vector3 at, Vector3 s)
        {
            Vector3 c = transform.position;
            for (int a = 0; a < 3; a++)
                if (Math.Abs(c[a] - at[a]) >= (size[a] + s[a]) / 2f - 0.001f) return false;
            return true;
        }
    }

    public class BoxCollider : Collider { }

    public class Rigidbody : Component { }

    public class CharacterController : Collider
    {
        public float height = 2f;
        public float radius = 0.5f;
        public CollisionFlags collisionFlags;
        internal override Vector3 size => new Vector3(2f * radius, height, 2f * radius);

        // axis by axis; the part of a move that would overlap another box is refused
        public CollisionFlags Move(Vector3 motion)
        {
            // Unity's CharacterController sweeps a capsule with slope, step offset and skin width
            // handling; this stub moves an axis-aligned box of 2*radius by height by 2*radius and
            // has none of those.
            collisionFlags = CollisionFlags.None;
            Vector3 pos = transform.position;
            for (int a = 0; a < 3; a++)
            {
                if (motion[a] == 0f) continue;
                Vector3 to = pos;
                to[a] += motion[a];
                foreach (Collider c in Engine.FindAll<Collider>())
                {
                    if (c == this || c.overlaps(pos, size) || !c.overlaps(to, size)) continue;
                    to[a] = c.transform.position[a] - Math.Sign(motion[a]) * (c.size[a] + size[a]) / 2f;
                    collisionFlags |= a != 1 ? CollisionFlags.Sides : motion[a] > 0f ? CollisionFlags.Above : CollisionFlags.Below;
                }
                pos = to;
            }
            transform.position = pos;
            return collisionFlags;
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 normal;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => cast(ray, 0f, maxDistance, out hitInfo);
        /// <summary>
        /// Unity sweeps a sphere, but here each box is grown by the radius on every axis, so near
        /// corners it reports hits a real sphere would miss.
        /// </summary>
        public static bool SphereCast(Ray ray, float radius, float maxDistance) => cast(ray, radius, maxDistance, out _);

        // the first box, grown by pad, that the ray enters within maxDistance; boxes that hold the start are skipped
        static bool cast(Ray ray, float pad, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            float best = maxDistance;
            foreach (Collider c in Engine.FindAll<Collider>())
            {
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                int axis = 0;
                for (int a = 0; a < 3; a++)
                {
                    float half = c.size[a] / 2f + pad, o = ray.origin[a] - c.transform.position[a], d = ray.direction[a];
                    if (d == 0f)
                    {
                        if (Math.Abs(o) > half) exit = -1f;
                        continue;
                    }
                    float t0 = (-half - o) / d, t1 = (half - o) / d;
                    if (t0 > t1) (t0, t1) = (t1, t0);
                    if (t0 > enter) { enter = t0; axis = a; }
                    exit = Math.Min(exit, t1);
                }
                if (enter < 0f || enter > exit || enter > best) continue;
                best = enter;
                hit.collider = c;
                hit.normal = Vector3.zero;
                hit.normal[axis] = -Math.Sign(ray.direction[axis]);
            }
            return hit.collider != null;
        }
    }

    public class Camera : Component
    {
        // 60 degrees of vertical view over the screen
        public Ray ScreenPointToRay(Vector3 pos)
        {
            // The 60 degree view is fixed here, whereas Unity takes it from the camera's
            // fieldOfView.
            float f = MathF.Tan(MathF.PI / 6f) / (Screen.height / 2f);
            var dir = new Vector3((pos.x - Screen.width / 2f) * f, (pos.y - Screen.height / 2f) * f, 1f);
            return new Ray(transform.position, transform.rotation * dir);
        }
    }
}
