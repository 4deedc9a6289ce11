// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform,
// RectTransform and Instantiate. Not the engine's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        private static int _lastId;
        [NonSerialized] internal readonly int Id = ++_lastId;
        [NonSerialized] internal bool Destroyed;
        [NonSerialized] private string _name = "";

        public string name
        {
            get => this is Component component ? component.gameObject.name : _name;
            set
            {
                if (this is Component component)
                {
                    component.gameObject.name = value;
                }
                else
                {
                    _name = value;
                }
            }
        }

        // A destroyed object compares equal to null, as in the engine.
        private static bool IsNull(Object obj) => obj is null || obj.Destroyed;

        public static implicit operator bool(Object obj) => !IsNull(obj);

        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object obj ? this == obj : other == null && Destroyed;

        public override int GetHashCode() => Id;

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, false, default, default);

        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            Clone(original, parent, false, default, default);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Clone(original, null, true, position, rotation);

        public static void Destroy(Object obj, float t = 0)
        {
            EngineLoop.Destroys.Add((obj, Time.time + t));
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject gameObject = target as GameObject ?? ((Component)target).gameObject;
            gameObject.transform.root.gameObject.KeepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        /// <summary>
        /// Only attached components of active objects are searched. Asking for GameObject or a
        /// ScriptableObject type therefore gives an empty array here, unlike Unity, which finds any
        /// loaded object of the type.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            EngineLoop.Components.Where(c => c.gameObject.activeInHierarchy).OfType<T>().ToArray();

        private static T Clone<T>(T original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
            where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var made = new List<Component>();
            GameObject copy = CopyTree(source, map, made);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }

            if (parent != null)
            {
                copy.transform.SetParent(parent, false);
            }
            else if (placed)
            {
                copy.transform.position = position;
                copy.transform.rotation = rotation;
            }
            else
            {
                copy.transform.localPosition = source.transform.position;
            }

            foreach (Component component in made)
            {
                EngineLoop.TryAwake(component);
            }

            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map, List<Component> made)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, ActiveSelf = source.activeSelf };
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component component in source.Attached.Where(c => c is not Transform))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(clone);
                map[component] = clone;
                made.Add(clone);
            }

            foreach (Transform child in source.transform)
            {
                GameObject childCopy = CopyTree(child.gameObject, map, made);
                childCopy.transform.SetParent(copy.transform, false);
            }

            return copy;
        }

        // Copies the fields the engine would serialise (see the specification of Instantiate).
        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type type = source.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                           BindingFlags.DeclaredOnly;
                foreach (FieldInfo field in type.GetFields(flags))
                {
                    bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField)) ||
                                      field.DeclaringType.Assembly == typeof(Object).Assembly;
                    if (serialized && !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute)) &&
                        TryCopy(field.GetValue(source), map, out object value))
                    {
                        field.SetValue(target, value);
                    }
                }
            }
        }

        private static bool TryCopy(object value, Dictionary<Object, Object> map, out object copy)
        {
            copy = value;
            // Delegate fields are carried over to the copy by reference here. Unity cannot
            // serialize delegates, so a cloned component's plain delegate fields do not take the
            // original's value there.
            if (value is null || value is string || value is Delegate || value.GetType().IsValueType)
            {
                return true;
            }

            if (value is Object obj)
            {
                copy = map.TryGetValue(obj, out Object mapped) ? mapped : obj;
                return true;
            }

            Type type = value.GetType();
            if (value is Array array)
            {
                Array newArray = Array.CreateInstance(type.GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++)
                {
                    if (TryCopy(array.GetValue(i), map, out object element))
                    {
                        newArray.SetValue(element, i);
                    }
                }

                copy = newArray;
                return true;
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var newList = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    newList.Add(TryCopy(item, map, out object element) ? element : null);
                }

                copy = newList;
                return true;
            }

            bool serializable = type.Assembly == typeof(Object).Assembly ||
                                type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly;
            if (!serializable)
            {
                return false;
            }

            const BindingFlags anyAccess = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            copy = type.GetConstructor(anyAccess, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, copy, map);
            return true;
        }
    }

    public class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> Attached = new List<Component>();
        [NonSerialized] internal readonly bool IsAsset = EngineLoop.AssetDepth > 0;
        [NonSerialized] internal bool KeepOnLoad;
        [NonSerialized] internal bool ActiveSelf = true;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            if (!IsAsset)
            {
                EngineLoop.Objects.Add(this);
            }

            // Every object gets a RectTransform here, unlike Unity, where a new GameObject gets a
            // plain Transform and only UI objects carry a RectTransform.
            transform = new RectTransform();
            Attach(transform);
        }

        public Transform transform { get; }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => ActiveSelf;
        public bool activeInHierarchy => ActiveSelf && (transform.Parent is null || transform.Parent.gameObject.activeInHierarchy);
        internal bool IsLive => !IsAsset && !Destroyed;

        public void SetActive(bool value)
        {
            ActiveSelf = value;
            if (value)
            {
                EngineLoop.AwakeTree(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T), true);
            Attach(component);
            EngineLoop.TryAwake(component);
            return component;
        }

        internal void Attach(Component component)
        {
            component.Owner = this;
            Attached.Add(component);
            if (!IsAsset)
            {
                EngineLoop.Components.Add(component);
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component component in Attached)
            {
                if (component is T found)
                {
                    return found;
                }
            }

            return default;
        }

        public T[] GetComponents<T>() => Attached.OfType<T>().ToArray();

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy)
            {
                return default;
            }

            T found = GetComponent<T>();
            foreach (Transform child in transform)
            {
                if (found != null)
                {
                    return found;
                }

                found = child.gameObject.GetComponentInChildren<T>();
            }

            return found;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public bool CompareTag(string tag) => this.tag == tag;

        // "a/b" finds b whose parent is named a.
        public static GameObject Find(string name)
        {
            string[] path = name.Split('/');
            return EngineLoop.Objects.FirstOrDefault(o => o.activeInHierarchy && o.transform.EndsWith(path));
        }

        public static GameObject FindWithTag(string tag) =>
            EngineLoop.Objects.FirstOrDefault(o => o.activeInHierarchy && o.CompareTag(tag));
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject Owner;

        public GameObject gameObject => Owner;
        public Transform transform => Owner.transform;
        internal bool IsLive => !Destroyed && Owner.IsLive;

        public string tag
        {
            get => Owner.tag;
            set => Owner.tag = value;
        }

        public bool CompareTag(string tag) => Owner.CompareTag(tag);
        public T GetComponent<T>() => Owner.GetComponent<T>();
        public T[] GetComponents<T>() => Owner.GetComponents<T>();
        public T GetComponentInChildren<T>() => Owner.GetComponentInChildren<T>();
        public bool TryGetComponent<T>(out T component) => Owner.TryGetComponent(out component);

        // On this object or the nearest ancestor that has one.
        internal T InParents<T>() where T : Component
        {
            for (Transform t = transform; t is not null; t = t.Parent)
            {
                if (t.TryGetComponent(out T found))
                {
                    return found;
                }
            }

            return null;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
        internal bool IsActiveAndEnabled => enabled && IsLive && Owner.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool Awoken;
        [NonSerialized] internal bool Started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { Owner = this, Routine = routine };
            EngineLoop.Coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            EngineLoop.Coroutines.Where(c => ReferenceEquals(c.Owner, this)).ToList().ForEach(c => c.Done = true);
        }

        public void Invoke(string methodName, float time) => EngineLoop.AddInvoke(this, methodName, time, -1);

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            EngineLoop.AddInvoke(this, methodName, time, repeatRate);

        public void CancelInvoke()
        {
            EngineLoop.Invocations.Where(i => ReferenceEquals(i.Owner, this)).ToList().ForEach(i => i.Done = true);
        }
    }

    // Scale is stored only: a child's world position is its parent's plus its local one turned by the
    // parents' rotations.
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform Parent;
        [NonSerialized] internal readonly List<Transform> Children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        /// <summary>
        /// This rotation is relative to the parent, because position and WorldRotation compose it
        /// with the parents' rotations. In Unity, rotation is the world rotation and localRotation
        /// is the relative one.
        /// </summary>
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => Parent;
            set => SetParent(value);
        }

        public Vector3 position
        {
            get => Parent is null ? localPosition : Parent.position + Parent.WorldRotation * localPosition;
            set => localPosition = Parent is null ? value : Quaternion.Inverse(Parent.WorldRotation) * (value - Parent.position);
        }

        private Quaternion WorldRotation => Parent is null ? rotation : Parent.WorldRotation * rotation;

        public Transform root => Parent is null ? this : Parent.root;
        public int childCount => Children.Count;

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position;
            Parent?.Children.Remove(this);
            Parent = parent;
            parent?.Children.Add(this);
            if (worldPositionStays)
            {
                position = world;
            }
        }

        public Transform Find(string name)
        {
            Transform found = this;
            foreach (string part in name.Split('/'))
            {
                found = found.Children.FirstOrDefault(c => c.name == part);
                if (found is null)
                {
                    return null;
                }
            }

            return found;
        }

        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity
        /// throws a UnityException.
        /// </summary>
        public Transform GetChild(int index) => Children[index];

        public void SetAsLastSibling()
        {
            Parent?.Children.Remove(this);
            Parent?.Children.Add(this);
        }

        public void Rotate(Vector3 axis, float angle) => rotation *= Quaternion.AngleAxis(angle, axis);

        // Iterates over a copy, so children may be destroyed or moved meanwhile.
        public IEnumerator GetEnumerator() => Children.ToArray().GetEnumerator();

        internal bool EndsWith(string[] path)
        {
            Transform current = this;
            for (int i = path.Length - 1; i >= 0; i--)
            {
                if (current is null || current.name != path[i])
                {
                    return false;
                }

                current = current.Parent;
            }

            return true;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }
}
