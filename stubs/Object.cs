// Stand-in for the Unity engine: objects, game objects, components and the transform hierarchy.
// Written from what the game's scripts call; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        internal virtual bool IsDestroyed => destroyed;

        public static implicit operator bool(Object obj) => !ReferenceEquals(obj, null) && !obj.IsDestroyed;

        // A destroyed object equals null, as the scripts' checks expect.
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Only a GameObject can be copied here, so a component given as the original fails the
        /// cast, whereas Unity copies that component's whole object and returns the copy's matching
        /// component.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var copy = Host.Copy((GameObject)(Object)original);
            copy.transform.Attach(parent);
            Host.Wake(copy);
            return (T)(Object)copy;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var copy = Host.Copy((GameObject)(Object)original);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Host.Wake(copy);
            return (T)(Object)copy;
        }

        public static void Destroy(Object obj, float t = 0) => Host.Destroy(obj, t);

        public static void DestroyImmediate(Object obj)
        {
            if (obj)
            {
                Host.DestroyNow(new[] { obj });
            }
        }

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Host.Live().SelectMany(go => go.components).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool template;

        public string name;
        public int layer;
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // Of the listed types only RectTransform is looked at, and only to choose the
            // transform, whereas Unity adds a component for each type in the list.
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            Host.objects.Add(this);
            Host.changes++;
        }

        /// <summary>
        /// The primitive gets only a MeshRenderer, while Unity's primitives also get a mesh filter
        /// and a collider.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var primitive = new GameObject(type.ToString());
            primitive.AddComponent<MeshRenderer>();
            return primitive;
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        // Templates (prefabs) and destroyed objects are not part of the running scene.
        internal bool IsLive => !destroyed && !transform.Root.gameObject.template;

        public void SetActive(bool value)
        {
            if (activeSelf == value)
            {
                return;
            }

            activeSelf = value;
            Host.changes++;
            if (value)
            {
                Host.Wake(this);
            }
            else
            {
                foreach (var behaviour in GetComponentsInChildren<Behaviour>(true))
                {
                    behaviour.notified = false;
                }
            }
        }

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T));
            Attach(component);
            if (component is MonoBehaviour behaviour)
            {
                Host.Activate(behaviour);
            }
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            Host.changes++;
            if (component is Collider2D collider)
            {
                Physics2D.colliders.Add(collider);
            }
        }

        public T GetComponent<T>()
        {
            foreach (var component in components)
            {
                if (component is T found && !component.destroyed)
                {
                    return found;
                }
            }
            return default;
        }

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return new T[0];
            }
            return GetComponents<T>()
                .Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>(includeInactive)))
                .ToArray();
        }

        public T GetComponentInParent<T>()
        {
            var found = GetComponent<T>();
            return found != null || transform.parent == null ? found : transform.parent.gameObject.GetComponentInParent<T>();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public string tag => gameObject.tag;

        internal override bool IsDestroyed => destroyed || gameObject.destroyed;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        internal bool awoken, notified, started;

        public bool enabled
        {
            get => _enabled;
            set
            {
                Host.changes += _enabled == value ? 0 : 1;
                _enabled = value;
                notified &= value;
                if (value && awoken && this is MonoBehaviour behaviour)
                {
                    Host.Activate(behaviour);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);
    }

    /// <summary>
    /// Position, scale and a rotation about z, each relative to the parent.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;
        float _angle;
        Vector3 _localPosition;
        Vector3 _localScale = Vector3.one;

        public Vector3 localPosition
        {
            get => _localPosition;
            set => Moved(ref _localPosition, value);
        }

        public Vector3 localScale
        {
            get => _localScale;
            set => Moved(ref _localScale, value);
        }

        float Angle
        {
            get => _angle;
            set => Moved(ref _angle, value);
        }

        static void Moved<T>(ref T field, T value) where T : IEquatable<T>
        {
            if (!field.Equals(value))
            {
                field = value;
                Host.moves++;
            }
        }

        internal Transform Root => _parent == null ? this : _parent.Root;

        float WorldAngle => _angle + (_parent == null ? 0 : _parent.WorldAngle);

        public Transform parent
        {
            get => _parent;
            set => SetParent(value);
        }

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => Quaternion.Euler(0, 0, WorldAngle);
            set => Angle = value.eulerAngles.z - (_parent == null ? 0 : _parent.WorldAngle);
        }

        public Vector3 localEulerAngles
        {
            get => Quaternion.Euler(0, 0, _angle).eulerAngles;
            set => Angle = value.z;
        }

        /// <summary>
        /// Only the z part is applied, whereas Unity turns the transform about all three axes.
        /// </summary>
        public void Rotate(Vector3 eulers) => Angle += eulers.z;

        public Vector3 TransformPoint(Vector3 point)
        {
            var local = localPosition + Turn(_angle, new Vector3(point.x * localScale.x, point.y * localScale.y, point.z * localScale.z));
            return _parent == null ? local : _parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var local = Turn(-_angle, (_parent == null ? point : _parent.InverseTransformPoint(point)) - localPosition);
            return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
        }

        static Vector3 Turn(float degrees, Vector3 v)
        {
            if (degrees == 0)
            {
                return v;
            }
            double radians = degrees * Math.PI / 180, cos = Math.Cos(radians), sin = Math.Sin(radians);
            return new Vector3((float)(v.x * cos - v.y * sin), (float)(v.x * sin + v.y * cos), v.z);
        }

        /// <summary>
        /// Keeps the world position and rotation, or else the local ones.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            // World scale is not kept here, while Unity also adjusts the local scale to keep it
            // when the world position stays.
            var worldPosition = position;
            var worldRotation = rotation;
            Attach(newParent);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        internal void Attach(Transform newParent)
        {
            _parent?.children.Remove(this);
            _parent = newParent;
            _parent?.children.Add(this);
            Host.changes++;
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
    }
}
