// Stand-in for the Unity engine: Camera (screen/world math from its transform) and Physics raycasts against BoxColliders.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>The enabled camera on the active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in Life.LiveComponents(typeof(Camera)))
                    if (c.enabled && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        /// <summary>True by default here (the game's cameras are 2D); false uses fieldOfView.</summary>
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);

        /// <summary>Orthographic: camPos + rotation * ((screen - centre) / (height/2) * orthographicSize, z).</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector2 d = Offset(position);
            float scale = orthographic ? orthographicSize : position.z * Tan();
            return transform.position + transform.rotation * new Vector3(d.x * scale, d.y * scale, position.z);
        }

        /// <summary>Orthographic: from the screen point on the camera plane along the camera's forward.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector2 d = Offset(position);
            Quaternion rot = transform.rotation;
            if (orthographic)
                return new Ray(transform.position + rot * new Vector3(d.x * orthographicSize, d.y * orthographicSize, 0f), rot * Vector3.forward);
            // Perspective rays start at the camera's own position here, while Unity's start on the
            // near clip plane.
            return new Ray(transform.position, rot * new Vector3(d.x * Tan(), d.y * Tan(), 1f));
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Rect r = pixelRect;
            return ScreenPointToRay(new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z));
        }

        internal Vector3 WorldToScreen(Vector3 world)
        {
            Rect r = pixelRect;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            float scale = orthographic ? orthographicSize : (local.z == 0f ? 1f : local.z) * Tan();
            float half = r.height / 2f;
            return new Vector3(r.x + r.width / 2f + local.x / scale * half, r.y + half + local.y / scale * half, local.z);
        }

        // Screen point relative to the view centre, in units of half the view height.
        Vector2 Offset(Vector3 screen)
        {
            Rect r = pixelRect;
            float half = r.height / 2f;
            return new Vector2((screen.x - (r.x + r.width / 2f)) / half, (screen.y - (r.y + half)) / half);
        }

        float Tan() => (float)Math.Tan(fieldOfView * Math.PI / 360.0);
    }

    public struct Ray
    {
        Vector3 _direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; _direction = direction.normalized; }
        public Vector3 origin { get; set; }
        public Vector3 direction { get => _direction; set => _direction = value.normalized; }
        public override string ToString() => "Origin: " + origin + ", Dir: " + _direction;
    }

    public struct RaycastHit
    {
        internal Collider hitCollider;
        public Collider collider => hitCollider;
        public Transform transform => hitCollider == null ? null : hitCollider.transform;
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>
        /// Colliders other than BoxCollider are never hit by Physics.Raycast in this stub, unlike
        /// Unity, which tests each collider's shape.
        /// </summary>
        internal virtual bool Intersect(Ray ray, out float distance) { distance = 0f; return false; }
    }

    /// <summary>Hit as the world-space axis-aligned box around its transformed corners.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }

        /// <summary>
        /// A rotated box is tested as the axis-aligned box around its eight world corners, so a ray
        /// can hit outside the real box, where Unity tests the rotated box itself.
        /// </summary>
        internal override bool Intersect(Ray ray, out float distance)
        {
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = center + new Vector3((i & 1) == 0 ? -size.x / 2f : size.x / 2f,
                    (i & 2) == 0 ? -size.y / 2f : size.y / 2f, (i & 4) == 0 ? -size.z / 2f : size.z / 2f);
                Vector3 w = transform.TransformPoint(corner);
                min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
                max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
            }
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            distance = 0f;
            if (!Slab(ray.origin.x, ray.direction.x, min.x, max.x, ref tMin, ref tMax)) return false;
            if (!Slab(ray.origin.y, ray.direction.y, min.y, max.y, ref tMin, ref tMax)) return false;
            if (!Slab(ray.origin.z, ray.direction.z, min.z, max.z, ref tMin, ref tMax)) return false;
            if (tMin < 0f) return false; // starts inside or behind: Unity reports no hit
            distance = tMin;
            return true;
        }

        static bool Slab(float o, float d, float min, float max, ref float tMin, ref float tMax)
        {
            if (Math.Abs(d) < 1e-9f) return o >= min && o <= max;
            float t1 = (min - o) / d, t2 = (max - o) / d;
            if (t1 > t2) (t1, t2) = (t2, t1);
            tMin = Math.Max(tMin, t1);
            tMax = Math.Min(tMax, t2);
            return tMin <= tMax;
        }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity, -1);

        /// <summary>The nearest enabled collider on an active object along the ray (layers are not modelled).</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float best = maxDistance;
            bool hit = false;
            foreach (Collider col in Life.LiveComponents(typeof(Collider)))
            {
                if (!col.enabled || !col.Intersect(ray, out float d) || d > best) continue;
                best = d;
                hit = true;
                hitInfo = new RaycastHit { hitCollider = col, point = ray.origin + ray.direction * d, distance = d };
            }
            return hit;
        }
    }
}
