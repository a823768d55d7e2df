// Plain stand-in for the parts of Unity (UnityEngine) that src/ and the example use: objects and
// components, the transform hierarchy, Instantiate and Destroy, math types, materials and assets.
// Engine and Records below are the stand-in's own: the game's fixed-step loop, and what a run
// spawned, played and dealt, kept for the example and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates a slice of UnityEngine in plain C#: each GameObject registers in Engine.objects
    /// when built, Instantiate deep-copies a GameObject tree and points its inner references at the
    /// copies, and Destroy queues objects that Engine.EndFrame then removes. Engine.Step sends
    /// FixedUpdate, then Update, to every active, enabled MonoBehaviour by reflection. Records
    /// collects lines for effect spawns and destroys.
    /// </summary>
    public class Object
    {
        private string _name;
        public virtual string name { get => _name; set => _name = value; }
        internal bool destroyed;

        internal Object Clone() => (Object)MemberwiseClone();

        static bool IsNull(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// Gives the bare name, where Unity's Object.ToString adds the type in parentheses after
        /// it.
        /// </summary>
        public override string ToString() => name;

        public static void Destroy(Object obj) { if ((object)obj != null) Engine.pending.Add(obj); }
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        /// <summary>
        /// The clone is always made active here, whereas Unity keeps the original's active state,
        /// so instantiating an inactive prefab gives an active copy in this stub.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Copy(original, true);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Engine.Copy(original, true, position, rotation);
        public static T[] FindObjectsOfType<T>() =>
            Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<T>()).ToArray();
    }

    public sealed class GameObject : Object
    {
        public Transform transform { get; private set; }
        internal readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public int layer;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            Engine.objects.Add(this);
            foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(type);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (activeInHierarchy) Engine.Awake(component);
            return component;
        }
        public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() =>
            GetComponents<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component { public bool enabled { get; set; } = true; }
    public class MonoBehaviour : Behaviour { }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only constructs the object, whereas Unity also calls the new instance's Awake and
        /// OnEnable, which this stub never sends.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public class Transform : Component, IEnumerable
    {
        private Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => _parent; set => SetParent(value); }
        public void SetParent(Transform p)
        {
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
        }
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }
        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
            return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
        }
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/')) t = t?.children.FirstOrDefault(c => c.name == part);
            return t;
        }
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        public Vector2 sizeDelta;
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) sizeDelta.x = size; else sizeDelta.y = size;
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override string ToString() => $"({Engine.F(x)}, {Engine.F(y)})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public float magnitude => (float)Math.Sqrt(Dot(this, this));
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static Vector3 Project(Vector3 v, Vector3 onNormal) => onNormal * (Dot(v, onNormal) / Dot(onNormal, onNormal));
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public override string ToString() => $"({Engine.F(x)}, {Engine.F(y)}, {Engine.F(z)})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);
        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var u = new Vector3(q.x, q.y, q.z);
            return v + Vector3.Cross(u, Vector3.Cross(u, v) + v * q.w) * 2f;
        }
        // Turns +z onto the direction, keeping +y up where it can.
        public static Quaternion LookRotation(Vector3 forward)
        {
            Vector3 f = forward.normalized, r = Vector3.Cross(Vector3.up, f).normalized;
            if (r.magnitude < 0.5f) r = new Vector3(1, 0, 0);
            Vector3 u = Vector3.Cross(f, r);
            float trace = r.x + u.y + f.z;
            if (trace > 0)
            {
                float s = (float)Math.Sqrt(trace + 1) * 2;
                return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4);
            }
            if (r.x > u.y && r.x > f.z)
            {
                float s = (float)Math.Sqrt(1 + r.x - u.y - f.z) * 2;
                return new Quaternion(s / 4, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
            }
            if (u.y > f.z)
            {
                float s = (float)Math.Sqrt(1 + u.y - r.x - f.z) * 2;
                return new Quaternion((u.x + r.y) / s, s / 4, (f.y + u.z) / s, (f.x - r.z) / s);
            }
            float t = (float)Math.Sqrt(1 + f.z - r.x - u.y) * 2;
            return new Quaternion((f.x + r.z) / t, (f.y + u.z) / t, t / 4, (r.y - u.x) / t);
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1, 1);
        public static Color black => new Color(0, 0, 0, 1);
        public static Color clear => new Color(0, 0, 0, 0);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 0.02 with no setter; in Unity that is only the default and scripts can change
        /// it.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
    }

    public static class Random
    {
        /// <summary>
        /// Seeded with 7, so every run draws the same sequence, whereas Unity seeds its generator
        /// differently on each start unless InitState is called.
        /// </summary>
        static readonly System.Random rng = new System.Random(7);
        public static Vector3 onUnitSphere => new Vector3((float)rng.NextDouble() - 0.5f, (float)rng.NextDouble() - 0.5f, (float)rng.NextDouble() - 0.5f).normalized;
    }

    public class AnimationCurve
    {
        /// <summary>
        /// Ignores all four arguments and returns a curve with no keys, whereas Unity's version
        /// builds a two-key curve from them.
        /// </summary>
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) => new AnimationCurve();
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
    }

    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Sprite : Object { public Texture2D texture { get; internal set; } }
    public class Mesh : Object { }

    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : Color.clear;
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out var t) ? t : null;
        public void SetFloat(string name, float value) => floats[name] = value;
        internal Material Copy()
        {
            var m = (Material)Clone();
            m.colors = new Dictionary<string, Color>(colors);
            m.textures = new Dictionary<string, Texture>(textures);
            m.floats = new Dictionary<string, float>(floats);
            return m;
        }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        // As in Unity, reading material gives the renderer its own copy of the shared one.
        public Material material
        {
            get
            {
                if (sharedMaterial && !sharedMaterial.name.EndsWith(" (Instance)"))
                {
                    sharedMaterial = sharedMaterial.Copy();
                    sharedMaterial.name += " (Instance)";
                }
                return sharedMaterial;
            }
        }
    }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }

    public class PhysicMaterial : Object { }
    public class Collider : Component { public bool isTrigger; public PhysicMaterial material; }
    public class CapsuleCollider : Collider { public Vector3 center; public float radius, height; public int direction; }
    public class SphereCollider : Collider { public float radius; }

    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum CollisionDetectionMode { Discrete, Continuous }
    public enum RigidbodyConstraints { None }
    public class Rigidbody : Component
    {
        /// <summary>
        /// These fields start at zero and false, and nothing here reads them to simulate motion,
        /// whereas a new Unity Rigidbody starts with mass 1 and gravity on.
        /// </summary>
        public float mass, drag, angularDrag;
        public bool useGravity, isKinematic;
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;
        public RigidbodyConstraints constraints;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        // The game's own assets are built by the stand-in on first load and kept.
        public static T Load<T>(string path) where T : Object
        {
            var key = path.ToLowerInvariant();
            if (!loaded.TryGetValue(key, out var asset)) loaded[key] = asset = RoR2.GameAssets.Build(key);
            return asset as T;
        }
    }

    public class AssetBundle : Object
    {
        readonly List<Object> assets = new List<Object>();

        // Reads the plain text placeholder: one asset a line, "Type name", where a GameObject line
        // may give a parent path ("Rengarmdl/Body"), components (with a renderer's mesh and
        // material after colons) and a local position after @.
        public static AssetBundle LoadFromStream(System.IO.Stream stream)
        {
            var bundle = new AssetBundle();
            var reader = new System.IO.StreamReader(stream);
            for (string line; (line = reader.ReadLine()) != null;)
            {
                var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length < 2 || words[0].StartsWith("#")) continue;
                if (words[0] == "GameObject") bundle.AddObject(words);
                else bundle.assets.Add(bundle.Make(words[0], words[1]));
            }
            return bundle;
        }

        Object Make(string type, string name)
        {
            Object asset;
            switch (type)
            {
                case "Sprite": asset = new Sprite { texture = new Texture2D { name = name } }; break;
                case "Mesh": asset = new Mesh(); break;
                case "Material":
                    var material = new Material();
                    material.SetTexture("_MainTex", new Texture2D { name = name });
                    asset = material;
                    break;
                default: throw new InvalidOperationException("unknown asset type " + type);
            }
            asset.name = name;
            return asset;
        }

        T Find<T>(string name) where T : Object
        {
            var found = assets.OfType<T>().FirstOrDefault(a => a.name == name);
            if (found == null) assets.Add(found = (T)Make(typeof(T).Name, name));
            return found;
        }

        void AddObject(string[] words)
        {
            var path = words[1].Split('/');
            var go = new GameObject(path[path.Length - 1]);
            if (path.Length == 1) { go.activeSelf = false; assets.Add(go); }
            else
            {
                var parent = assets.OfType<GameObject>().First(a => a.name == path[0]).transform;
                go.transform.SetParent(path.Length == 2 ? parent : parent.Find(string.Join("/", path.Skip(1).Take(path.Length - 2))));
            }
            foreach (var word in words.Skip(2))
            {
                if (word.StartsWith("@"))
                {
                    var v = word.Substring(1).Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                    go.transform.localPosition = new Vector3(v[0], v[1], v[2]);
                    continue;
                }
                var parts = word.Split(':');
                var component = go.AddComponent(Engine.FindType(parts[0]));
                if (component is SkinnedMeshRenderer renderer)
                {
                    renderer.sharedMesh = Find<Mesh>(parts[1]);
                    renderer.sharedMaterial = Find<Material>(parts[2]);
                }
            }
        }

        public T LoadAsset<T>(string name) where T : Object => assets.OfType<T>().FirstOrDefault(a => a.name == name);
    }

    /// <summary>Stand-in only: the game's loop, which steps every active object.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pending = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal static string F(float f) => Math.Round(f, 3).ToString(CultureInfo.InvariantCulture);

        internal static Type FindType(string name) => typeof(Engine).Assembly.GetTypes().First(t => t.Name == name);

        static void Send(Component c, string message)
        {
            var key = (c.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var t = c.GetType(); method == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[key] = method;
            }
            method?.Invoke(c, null);
        }

        internal static void Awake(Component c) { if (c is MonoBehaviour) Send(c, "Awake"); }

        /// <summary>One fixed step: FixedUpdate of every active behaviour, then Update, then the
        /// frame's Destroys.</summary>
        public static void Step()
        {
            // Only FixedUpdate and Update are sent each step. Unity also sends Start, OnEnable and
            // LateUpdate, which no component receives here.
            foreach (var message in new[] { "FixedUpdate", "Update" })
                foreach (var b in objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<MonoBehaviour>()).ToList())
                    if (!b.destroyed && b.enabled) Send(b, message);
            EndFrame();
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / Time.fixedDeltaTime); i > 0; i--) Step();
        }

        public static void EndFrame()
        {
            var now = pending.ToList();
            pending.Clear();
            now.ForEach(DestroyNow);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                if (go.destroyed) return;
                if (go.GetComponent<RoR2.EffectComponent>() != null) Records.Add("destroyed " + go.name.Replace("(Clone)", ""));
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                go.components.ToList().ForEach(DestroyNow);
                go.transform.SetParent(null);
                objects.Remove(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c.destroyed) return;
                if (c is MonoBehaviour) Send(c, "OnDestroy");
                c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
        }

        internal static Object Copy(Object original, bool active, Vector3? position = null, Quaternion? rotation = null)
        {
            if (original is Material material) return material.Copy();
            if (!(original is GameObject go))
            {
                // The component is copied on its own and keeps the original's gameObject, whereas
                // Unity's Instantiate of a component clones its whole GameObject and returns the
                // copy's component.
                var copy = original.Clone();
                copy.name += "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>();
            var clone = CloneTree(go, null, map);
            foreach (var c in map.Values.OfType<Component>().Where(c => !(c is Transform))) Remap(c, map);
            clone.name = go.name + "(Clone)";
            clone.activeSelf = active;
            clone.transform.position = position ?? clone.transform.position;
            clone.transform.rotation = rotation ?? clone.transform.rotation;
            if (active)
            {
                // Scripts get Awake even under children whose activeSelf is false, whereas Unity
                // wakes only scripts on objects that are active in the hierarchy.
                foreach (var c in clone.GetComponentsInChildren<Component>()) Awake(c);
                if (clone.GetComponent<RoR2.EffectComponent>() != null) Records.Add("effect " + go.name + " at " + clone.transform.position);
            }
            return clone;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.SetParent(parent);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            if (go.transform is RectTransform rect) rect.sizeDelta = ((RectTransform)source.transform).sizeDelta;
            go.layer = source.layer;
            go.activeSelf = source.activeSelf;
            foreach (var c in source.components.Where(c => !(c is Transform)))
            {
                var copy = (Component)c.Clone();
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        // Points the copy's references to objects inside the copied tree at their copies, and
        // gives it its own arrays and lists, as Unity's serialised copy does.
        static void Remap(object target, Dictionary<object, object> map)
        {
            for (var t = target.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum)
                        f.SetValue(target, RemapValue(f.GetValue(target), map));
        }

        static object RemapValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array array:
                    var copy = (Array)array.Clone();
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(RemapValue(copy.GetValue(i), map), i);
                    return copy;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(RemapValue(item, map));
                    return newList;
            }
            var type = value.GetType();
            if (type.IsValueType && !type.IsPrimitive && !type.IsEnum && type.Namespace != "System") Remap(value, map);
            return value;
        }
    }

    /// <summary>Stand-in only: what the run spawned, played, fired and dealt, in order.</summary>
    public static class Records
    {
        public static readonly List<string> All = new List<string>();
        public static void Add(string line) => All.Add(line);
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine.Networking
{
    public class NetworkIdentity : Component { }
    /// <summary>
    /// Always true in this stub, whereas in Unity's networking it is true only while a server is
    /// running.
    /// </summary>
    public static class NetworkServer { public static bool active => true; }

    public class NetworkWriter
    {
        readonly List<byte> bytes = new List<byte>();
        public void Write(byte value) => bytes.Add(value);
        public byte[] ToArray() => bytes.ToArray();
    }

    public class NetworkReader
    {
        readonly byte[] bytes;
        int position;
        public NetworkReader(byte[] bytes) { this.bytes = bytes; }
        public byte ReadByte() => bytes[position++];
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Material material;
        public RectTransform rectTransform => (RectTransform)transform;
    }
    public class Image : Graphic { public Sprite sprite; public bool preserveAspect; }
    public class RawImage : Graphic { }
}
