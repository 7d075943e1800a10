// Stand-in for UnityEngine's physics: Bounds, Ray, RaycastHit, LayerMask, Physics, colliders, Rigidbody, CharacterController (engine replacement; see README).
// Plain physics: every collider is an axis-aligned box in world space.
using System.Collections.Generic;

namespace UnityEngine
{
    [System.Flags]
    public enum CollisionFlags { None = 0, Sides = 1, CollidedSides = 1, Above = 2, CollidedAbove = 2, Below = 4, CollidedBelow = 4 }

    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        /// <summary>
        /// This always gives the hit collider's own transform; Unity returns the transform of the
        /// collider's attached rigidbody when there is one.
        /// </summary>
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) { return m.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
        internal static readonly string[] names = new string[32];
        static LayerMask() { ResetNames(); }
        internal static void ResetNames()
        {
            System.Array.Clear(names, 0, 32);
            // Layer 5 is left unnamed, so NameToLayer("UI") gives -1 here, while Unity has UI as
            // built-in layer 5.
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water";
        }
        public static int NameToLayer(string name)
        {
            for (int i = 0; i < 32; i++) if (names[i] == name) return i;
            return -1;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4, AllLayers = -1;
        const float Eps = 1e-3f, Skin = 0.5f;
        static readonly int[] ignored = new int[32];
        static List<Collider[]> touching = new List<Collider[]>();

        public static void IgnoreLayerCollision(int a, int b, bool ignore = true)
        {
            if (a < 0 || a > 31 || b < 0 || b > 31) { Debug.LogError("IgnoreLayerCollision: layer numbers must be 0..31"); return; }
            if (ignore) { ignored[a] |= 1 << b; ignored[b] |= 1 << a; }
            else { ignored[a] &= ~(1 << b); ignored[b] &= ~(1 << a); }
        }
        public static bool GetIgnoreLayerCollision(int a, int b) { return (ignored[a] & (1 << b)) != 0; }
        internal static void ResetLayerCollisions() { System.Array.Clear(ignored, 0, 32); touching.Clear(); }

        internal static float At(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }
        internal static Vector3 Axis(int i, float d) { return i == 0 ? new Vector3(d, 0, 0) : i == 1 ? new Vector3(0, d, 0) : new Vector3(0, 0, d); }

        internal static List<Collider> All()
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject go in EngineHost.LiveObjects)
                if (go.activeInHierarchy) foreach (Component c in go.components) if (c is Collider k && k.live) list.Add(k);
            return list;
        }

        static bool InMask(Collider c, int mask) { return (mask & (1 << c.gameObject.layer)) != 0; }

        // Slab test; a ray starting inside a box does not hit it (as in Unity).
        static bool RayBox(Bounds b, Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            t = 0; n = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float lo = At(b.min, i) - At(o, i), hi = At(b.max, i) - At(o, i), di = At(d, i);
                if (Mathf.Abs(di) < 1e-9f) { if (lo > 0 || hi < 0) return false; continue; }
                float t1 = lo / di, t2 = hi / di, side = -1;
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; side = 1; }
                if (t1 > tmin) { tmin = t1; n = Axis(i, side); }
                tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            t = tmin;
            return tmin >= 0;
        }

        static bool Cast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float distance, int layerMask)
        {
            hit = new RaycastHit();
            Vector3 d = direction.normalized;
            bool found = false;
            foreach (Collider c in All())
            {
                if (!InMask(c, layerMask)) continue;
                Bounds b = c.bounds;
                b.extents += Vector3.one * radius;
                if (!RayBox(b, origin, d, out float t, out Vector3 n) || t > distance || (found && t >= hit.distance)) continue;
                found = true;
                hit = new RaycastHit { collider = c, distance = t, normal = n, point = origin + d * t - n * radius };
            }
            return found;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, 0, direction, out hit, distance, layerMask);
        }
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, radius, direction, out hit, distance, layerMask);
        }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            return All().FindAll(c => InMask(c, layerMask) && (Closest(c.bounds, position) - position).sqrMagnitude <= radius * radius).ToArray();
        }

        static Vector3 Closest(Bounds b, Vector3 p)
        {
            Vector3 lo = b.min, hi = b.max;
            return new Vector3(Mathf.Clamp(p.x, lo.x, hi.x), Mathf.Clamp(p.y, lo.y, hi.y), Mathf.Clamp(p.z, lo.z, hi.z));
        }

        static bool Overlap(Bounds a, Bounds b, int skipAxis, float eps)
        {
            for (int i = 0; i < 3; i++)
                if (i != skipAxis && (At(a.min, i) >= At(b.max, i) - eps || At(a.max, i) <= At(b.min, i) + eps)) return false;
            return true;
        }

        static bool Related(Transform a, Transform b)
        {
            for (Transform t = a; t != null; t = t.parentT) if (t == b) return true;
            for (Transform t = b; t != null; t = t.parentT) if (t == a) return true;
            return false;
        }

        // Moves the collider's object per axis (x, z, y), each stopped at the first solid box in its way.
        // Boxes it already overlaps do not stop it, so it can get out of them; but a character controller
        // that has sunk less than Skin into the box it stands on is set back on its top.
        internal static CollisionFlags Sweep(Collider self, Vector3 motion, List<ControllerColliderHit> hits)
        {
            CollisionFlags flags = CollisionFlags.None;
            int layer = self.gameObject.layer;
            bool dynamicOnly = !(self is CharacterController);
            List<Collider> solids = All().FindAll(o => !o.isTrigger && !Related(o.transform, self.transform) && !GetIgnoreLayerCollision(layer, o.gameObject.layer)
                && !(dynamicOnly && o.body is Rigidbody r && !r.isKinematic));
            Bounds me = self.bounds;
            foreach (int a in new[] { 0, 2, 1 })
            {
                float d = At(motion, a);
                if (d == 0) continue;
                float reach = Mathf.Abs(d), sunk = !dynamicOnly && a == 1 && d < 0 ? Skin : Eps;
                Collider by = null;
                foreach (Collider o in solids)
                {
                    Bounds b = o.bounds;
                    if (!Overlap(me, b, a, Eps)) continue;
                    float room = d > 0 ? At(b.min, a) - At(me.max, a) : At(me.min, a) - At(b.max, a);
                    if (room < -sunk || room >= reach) continue;
                    reach = room;
                    by = o;
                }
                d = d > 0 ? reach : -reach;
                self.transform.position += Axis(a, d);
                me.center += Axis(a, d);
                if (by == null) continue;
                flags |= a != 1 ? CollisionFlags.Sides : At(motion, 1) < 0 ? CollisionFlags.Below : CollisionFlags.Above;
                hits?.Add(new ControllerColliderHit { collider = by, point = Closest(by.bounds, me.center), normal = Axis(a, At(motion, a) > 0 ? -1 : 1) });
            }
            return flags;
        }

        internal static void Step(float dt)
        {
            foreach (GameObject go in EngineHost.LiveObjects)
                if (go.activeInHierarchy) foreach (Rigidbody r in go.GetComponents<Rigidbody>()) r.Integrate(dt);
            Triggers();
        }

        // Pairs with a trigger and a mover (a character controller or a rigidbody's collider) that overlap.
        static void Triggers()
        {
            List<Collider> all = All();
            List<Collider[]> now = new List<Collider[]>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (!a.isTrigger && !b.isTrigger || !Overlap(a.bounds, b.bounds, -1, 0) || a.body == null && b.body == null
                        || Related(a.transform, b.transform) || GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) continue;
                    Collider[] pair = touching.Find(p => p[0] == a && p[1] == b || p[0] == b && p[1] == a);
                    if (pair == null)
                    {
                        if (!a.live || !b.live) continue;
                        a.gameObject.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
                        b.gameObject.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
                    }
                    now.Add(pair ?? new[] { a, b });
                }
            // Only OnTriggerEnter and OnTriggerExit are sent; Unity also sends OnTriggerStay to
            // both objects on each physics step while the pair keeps overlapping.
            foreach (Collider[] p in touching)
                if (!now.Contains(p) && p[0].live && p[1].live)
                {
                    p[0].gameObject.SendMessage("OnTriggerExit", p[1], SendMessageOptions.DontRequireReceiver);
                    p[1].gameObject.SendMessage("OnTriggerExit", p[0], SendMessageOptions.DontRequireReceiver);
                }
            touching = now;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;

        internal bool live { get { return enabled && !destroyed && gameObject.activeInHierarchy && HasBox(); } }
        internal virtual bool HasBox() { return true; }
        internal virtual Bounds Local() { return new Bounds(); }

        // The mover this collider belongs to: its character controller, or the nearest rigidbody up the hierarchy.
        internal Component body
        {
            get
            {
                if (this is CharacterController) return this;
                for (Transform t = transform; t != null; t = t.parentT)
                {
                    Rigidbody r = t.gameObject.GetComponent<Rigidbody>();
                    if (r != null) return r.detectCollisions ? r : null;
                }
                return null;
            }
        }

        // The local box turned, scaled and moved into world space, as an axis-aligned box.
        public virtual Bounds bounds
        {
            get
            {
                Bounds l = Local();
                Vector3 e = Vector3.Scale(l.extents, transform.lossyScale);
                Quaternion q = transform.rotation;
                Vector3 x = q * new Vector3(e.x, 0, 0), y = q * new Vector3(0, e.y, 0), z = q * new Vector3(0, 0, e.z);
                Vector3 ext = new Vector3(Mathf.Abs(x.x) + Mathf.Abs(y.x) + Mathf.Abs(z.x), Mathf.Abs(x.y) + Mathf.Abs(y.y) + Mathf.Abs(z.y), Mathf.Abs(x.z) + Mathf.Abs(y.z) + Mathf.Abs(z.z));
                return new Bounds(transform.TransformPoint(l.center), ext * 2f);
            }
        }

        // Upright shapes (spheres, capsules) keep their box under rotation.
        internal Bounds Upright(Vector3 center, Vector3 extents)
        {
            Vector3 s = transform.lossyScale;
            return new Bounds(transform.TransformPoint(center), Vector3.Scale(extents, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z))) * 2f);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override Bounds Local() { return new Bounds(center, size); }
    }

    // The box is the mesh's bounds (Mesh.bounds, set by whoever builds the mesh).
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        internal override bool HasBox() { return sharedMesh != null; }
        internal override Bounds Local() { return sharedMesh.bounds; }
    }

    public class CharacterController : Collider
    {
        public Vector3 center;
        /// <summary>
        /// slopeLimit is stored, but neither Move nor Sweep reads it, and there is no step offset;
        /// Unity's controller climbs steps and stops on slopes steeper than the limit.
        /// </summary>
        public float radius = 0.5f, height = 2f, slopeLimit = 45f;
        public CollisionFlags collisionFlags;
        public override Bounds bounds { get { return Upright(center, new Vector3(radius, Mathf.Max(radius, height * 0.5f), radius)); } }

        public CollisionFlags Move(Vector3 motion)
        {
            List<ControllerColliderHit> hits = new List<ControllerColliderHit>();
            collisionFlags = live ? Physics.Sweep(this, motion, hits) : CollisionFlags.None;
            // A disabled or inactive controller is moved by the full motion with no checks here,
            // whereas Unity logs an error that Move was called on an inactive controller.
            if (!live) transform.position += motion;
            foreach (ControllerColliderHit h in hits)
            {
                h.controller = this;
                gameObject.SendMessage("OnControllerColliderHit", h, SendMessageOptions.DontRequireReceiver);
            }
            return collisionFlags;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1f;
        public bool isKinematic, useGravity = true, detectCollisions = true;
        internal Vector3 pendingForce;

        // Held until the physics step applies them.
        public void AddForce(Vector3 force) { pendingForce += force; }

        // Gravity and forces change the velocity; a solid collider of its own stops it against solid boxes.
        internal void Integrate(float dt)
        {
            // angularVelocity is never applied, so bodies do not turn, and gravity is fixed at
            // -9.81 on y with no drag; Unity uses Physics.gravity together with linear and angular
            // drag.
            if (isKinematic) { pendingForce = Vector3.zero; return; }
            velocity += pendingForce * dt / mass;
            if (useGravity) velocity += new Vector3(0, -9.81f, 0) * dt;
            pendingForce = Vector3.zero;
            Vector3 step = velocity * dt;
            Collider own = detectCollisions ? System.Array.Find(GetComponents<Collider>(), k => k.live && !k.isTrigger) : null;
            if (own == null) { transform.position += step; return; }
            Vector3 from = transform.position;
            // Landing on something scales x and z velocity by 0.9 on each step, in place of
            // Unity's friction from physics materials.
            if ((Physics.Sweep(own, step, null) & CollisionFlags.Below) != 0) { velocity.x *= 0.9f; velocity.z *= 0.9f; }
            Vector3 moved = transform.position - from;
            for (int a = 0; a < 3; a++)
                if (Mathf.Abs(Physics.At(moved, a)) < Mathf.Abs(Physics.At(step, a)) - 1e-6f) velocity -= Physics.Axis(a, Physics.At(velocity, a));
        }
    }

    public class ControllerColliderHit
    {
        public CharacterController controller;
        public Collider collider;
        public Vector3 point, normal;
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
    }

    /// <summary>
    /// This Collision carries no data, unlike Unity's, which holds the other collider, the contact
    /// points and the relative velocity.
    /// </summary>
    public class Collision { }
}
