// A plain stand-in for the Unity engine, written for this game: not Unity's code. It holds the
// scene objects, the MonoBehaviour messages, coroutines and the frame step that the host drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string m_Name;
        internal bool m_Destroyed;

        /// <summary>
        /// A component's name is its GameObject's name.
        /// </summary>
        public string name
        {
            get { return Named.m_Name; }
            set { Named.m_Name = value; }
        }

        private Object Named => this is Component tmpComponent ? tmpComponent.gameObject : this;

        /// <summary>
        /// A destroyed object compares equal to null.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool tmpANull = (object)a == null || a.m_Destroyed;
            bool tmpBNull = (object)b == null || b.m_Destroyed;
            return tmpANull || tmpBNull ? tmpANull == tmpBNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object tmpOther ? this == tmpOther : other == null && m_Destroyed;

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Clones the GameObject with its children and components under parent; references to parts
        /// of the original point to the clone's own parts, and only serialized fields are copied.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var tmpMap = new Dictionary<Object, Object>();
            GameObject tmpClone = original.CloneTree(tmpMap);
            foreach (var pair in tmpMap)
            {
                if (pair.Key is Component tmpComponent)
                {
                    CopySerializedFields(tmpComponent, (Component)pair.Value, tmpMap);
                }
            }
            tmpClone.transform.SetParent(parent);
            return tmpClone;
        }

        private static void CopySerializedFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((!field.IsPublic && !field.IsDefined(typeof(SerializeField))) || field.IsDefined(typeof(NonSerializedAttribute)))
                    {
                        continue;
                    }
                    object tmpValue = field.GetValue(source);
                    if (tmpValue is Object tmpObject && map.TryGetValue(tmpObject, out Object tmpMapped))
                    {
                        tmpValue = tmpMapped;
                    }
                    else if (tmpValue is Object[] tmpArray)
                    {
                        var tmpNew = (Object[])Array.CreateInstance(tmpArray.GetType().GetElementType(), tmpArray.Length);
                        for (int i = 0; i < tmpArray.Length; i++)
                        {
                            tmpNew[i] = tmpArray[i] != null && map.TryGetValue(tmpArray[i], out Object tmpElement) ? tmpElement : tmpArray[i];
                        }
                        tmpValue = tmpNew;
                    }
                    field.SetValue(target, tmpValue);
                }
            }
        }

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(GameObject obj)
        {
            PlayerLoop.s_PendingDestroys.Add(obj);
        }

        /// <summary>
        /// Takes effect at once: the behaviours get OnDisable and the object leaves its parent and the
        /// scene, so the parent's childCount drops now.
        /// </summary>
        public static void DestroyImmediate(GameObject obj)
        {
            if (obj.m_Destroyed)
            {
                return;
            }
            obj.MarkDestroyed();
            obj.Sync();
            obj.transform.Attach(null);
            Transform.s_Roots.Remove(obj.transform);
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        private bool m_Active = true;
        private readonly List<Component> m_Components = new List<Component>();
        private readonly RectTransform m_Transform;

        /// <summary>
        /// Every GameObject has a RectTransform, since the whole game is UI. A new one is a root.
        /// </summary>
        public GameObject(string name)
        {
            this.name = name;
            m_Transform = (RectTransform)Add(new RectTransform());
            Transform.s_Roots.Add(m_Transform);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_Active;
        public bool activeInHierarchy => m_Active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            m_Active = value;
            Sync();
        }

        public T GetComponent<T>() => m_Components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var tmpComponent = (T)Add(new T());
            Sync();
            return tmpComponent;
        }

        private Component Add(Component component)
        {
            component.m_GameObject = this;
            m_Components.Add(component);
            if (component is MonoBehaviour tmpBehaviour)
            {
                PlayerLoop.s_Behaviours.Add(tmpBehaviour);
            }
            return component;
        }

        /// <summary>
        /// Brings the behaviours of this subtree in line with whether they are active in the
        /// hierarchy: Awake and OnEnable when they become so, OnDisable when they stop.
        /// </summary>
        internal void Sync()
        {
            bool tmpLive = activeInHierarchy && !m_Destroyed;
            foreach (Component component in m_Components.ToArray())
            {
                (component as MonoBehaviour)?.SetLive(tmpLive);
            }
            foreach (Transform child in transform.Children)
            {
                child.gameObject.Sync();
            }
        }

        internal void MarkDestroyed()
        {
            m_Destroyed = true;
            foreach (Component component in m_Components)
            {
                component.m_Destroyed = true;
                PlayerLoop.s_Behaviours.Remove(component as MonoBehaviour);
            }
            foreach (Transform child in transform.Children)
            {
                child.gameObject.MarkDestroyed();
            }
        }

        internal GameObject CloneTree(Dictionary<Object, Object> map)
        {
            var tmpClone = new GameObject(name) { tag = tag, m_Active = m_Active };
            map[this] = tmpClone;
            map[transform] = tmpClone.transform;
            foreach (Component component in m_Components.Skip(1))
            {
                map[component] = tmpClone.Add((Component)Activator.CreateInstance(component.GetType()));
            }
            foreach (Transform child in transform.Children)
            {
                child.gameObject.CloneTree(map).transform.Attach(tmpClone.transform);
            }
            return tmpClone;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        internal static readonly List<Transform> s_Roots = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        private Transform m_Parent;
        private readonly List<Transform> m_Children = new List<Transform>();

        public Transform parent => m_Parent;
        public int childCount => m_Children.Count;
        internal Transform[] Children => m_Children.ToArray();

        /// <summary>
        /// The parent's position plus the local position.
        /// </summary>
        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.position + localPosition; }
            set { localPosition = m_Parent == null ? value : value - m_Parent.position; }
        }

        public Transform GetChild(int index) => m_Children[index];

        public void SetAsFirstSibling()
        {
            m_Parent.m_Children.Remove(this);
            m_Parent.m_Children.Insert(0, this);
        }

        public Vector3 TransformPoint(Vector3 position) => this.position + position;

        public void SetParent(Transform parent)
        {
            Attach(parent);
            gameObject.Sync();
        }

        internal void Attach(Transform parent)
        {
            (m_Parent == null ? s_Roots : m_Parent.m_Children).Remove(this);
            m_Parent = parent;
            (parent == null ? s_Roots : parent.m_Children).Add(this);
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// Width and height, around the position, for hit tests.
        /// </summary>
        public Vector2 sizeDelta;
    }

    public class MonoBehaviour : Component
    {
        private bool m_Awoken;
        private bool m_Enabled;
        internal bool m_Started;

        internal bool IsLive => m_Enabled && !m_Destroyed;

        /// <summary>
        /// Runs the routine at once up to its first yield; later frames resume it.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            new PlayerLoop.Routine { Owner = this, Body = routine }.Advance();
        }

        internal void SetLive(bool live)
        {
            if (live == m_Enabled)
            {
                return;
            }
            m_Enabled = live;
            if (live)
            {
                if (!m_Awoken)
                {
                    m_Awoken = true;
                    Send("Awake");
                }
                if (m_Enabled)
                {
                    Send("OnEnable");
                }
            }
            else
            {
                PlayerLoop.s_Routines.RemoveAll(r => r.Owner == this);
                Send("OnDisable");
            }
        }

        /// <summary>
        /// Calls the message of that name, private ones too, if the script has one.
        /// </summary>
        internal void Send(string message)
        {
            MethodInfo tmpMethod = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (tmpMethod != null)
            {
                PlayerLoop.Call((Action)Delegate.CreateDelegate(typeof(Action), this, tmpMethod));
            }
        }
    }

    /// <summary>
    /// The frame step, for the host that plays the engine's part.
    /// </summary>
    public static class PlayerLoop
    {
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Routine> s_Routines = new List<Routine>();
        internal static readonly List<GameObject> s_PendingDestroys = new List<GameObject>();
        internal static double s_Time;
        private static int s_Frame;

        /// <summary>
        /// Advances the time, runs Start and Update, resumes due coroutines, carries out pending
        /// Destroys and forgets the keys pressed in this frame.
        /// </summary>
        public static void Step(float deltaTime)
        {
            s_Time += deltaTime;
            s_Frame++;
            foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
            {
                if (behaviour.IsLive && !behaviour.m_Started)
                {
                    behaviour.m_Started = true;
                    behaviour.Send("Start");
                }
            }
            foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
            {
                if (behaviour.IsLive)
                {
                    behaviour.Send("Update");
                }
            }
            foreach (Routine routine in s_Routines.ToArray())
            {
                if (s_Routines.Contains(routine) && s_Frame > routine.Frame && s_Time >= routine.Wake - 1e-4)
                {
                    routine.Advance();
                }
            }
            foreach (GameObject obj in s_PendingDestroys.ToArray())
            {
                Object.DestroyImmediate(obj);
            }
            s_PendingDestroys.Clear();
            Input.s_KeysDown.Clear();
        }

        /// <summary>
        /// As in Unity, an exception in a script is logged and the game goes on.
        /// </summary>
        internal static void Call(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        internal class Routine
        {
            public MonoBehaviour Owner;
            public IEnumerator Body;
            public double Wake;
            public int Frame;

            public void Advance()
            {
                s_Routines.Remove(this);
                bool tmpGoesOn = false;
                Call(() => tmpGoesOn = Body.MoveNext());
                if (!tmpGoesOn || !Owner.IsLive)
                {
                    return;
                }
                Wake = s_Time + (Body.Current is WaitForSeconds tmpWait ? tmpWait.m_Seconds : 0);
                Frame = s_Frame;
                s_Routines.Add(this);
            }
        }
    }
}
