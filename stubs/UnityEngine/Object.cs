// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Behaviour, MonoBehaviour, Transform, RectTransform and the field attributes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	public class Object
	{
		private string m_strName = "";
		internal bool m_bDestroyed;

		public virtual string name { get { return m_strName; } set { m_strName = value; } }

		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_bDestroyed; }

		// A destroyed object compares equal to null, as in the engine.
		public static bool operator ==(Object a, Object b)
		{
			bool bNullA = IsNull(a), bNullB = IsNull(b);
			if (bNullA || bNullB)
				return bNullA && bNullB;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object other)
		{
			if (other == null)
				return m_bDestroyed;
			Object o = other as Object;
			return !ReferenceEquals(o, null) && this == o;
		}
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Instantiate(original); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }
		public static void DontDestroyOnLoad(Object target) { Engine.DontDestroyOnLoad(target); }

		public static Object FindObjectOfType(Type type) { return Engine.FindObjectOfType(type); }
		public static T FindObjectOfType<T>() where T : Object { return (T)Engine.FindObjectOfType(typeof(T)); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_listComponent = new List<Component>();
		internal Transform m_transform;
		internal bool m_bActive = true;
		internal bool m_bTemplate;
		internal bool m_bKeep;

		private string m_strTag = "Untagged";

		/// <summary>
		/// Any string is accepted here. Unity throws when the tag is not defined in the project's
		/// tag list.
		/// </summary>
		public string tag { get { return m_strTag; } set { m_strTag = value; } }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool bRect)
		{
			this.name = name;
			Attach(bRect ? new RectTransform() : new Transform());
			Engine.Register(this);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_bActive; } }
		public bool activeInHierarchy { get { return !m_bDestroyed && Engine.ActiveInHierarchy(this); } }

		public void SetActive(bool value)
		{
			if (m_bActive == value)
				return;
			m_bActive = value;
			Engine.SyncTree(this);
		}

		internal void Attach(Component c)
		{
			c.m_gameObject = this;
			if (c is Transform)
			{
				m_transform = (Transform)c;
				m_listComponent.Insert(0, c);
			}
			else
				m_listComponent.Add(c);
		}

		// UI components live on a RectTransform: adding one turns the plain Transform into one.
		internal void EnsureRectTransform()
		{
			if (m_transform is RectTransform)
				return;
			Transform old = m_transform;
			RectTransform rect = new RectTransform();
			rect.m_gameObject = this;
			rect.CopyFrom(old);
			m_listComponent[0] = rect;
			m_transform = rect;
			old.m_bDestroyed = true;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform))
			{
				EnsureRectTransform();
				return m_transform;
			}
			if (type.Namespace == "UnityEngine.UI")
				EnsureRectTransform();
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (c is MonoBehaviour)
				Engine.SyncBehaviour((MonoBehaviour)c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_listComponent)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in m_listComponent)
				if (c is T)
					list.Add((T)(object)c);
			return list.ToArray();
		}

		public Component GetComponentInChildren(Type type)
		{
			if (!Engine.ActiveInHierarchy(this))
				return null;
			Component self = GetComponent(type);
			if (self != null)
				return self;
			foreach (Transform child in m_transform.m_listChild)
			{
				Component c = child.gameObject.GetComponentInChildren(type);
				if (c != null)
					return c;
			}
			return null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }

		public T[] GetComponentsInChildren<T>()
		{
			List<T> list = new List<T>();
			CollectInChildren(list);
			return list.ToArray();
		}

		private void CollectInChildren<T>(List<T> list)
		{
			if (!Engine.ActiveInHierarchy(this))
				return;
			list.AddRange(GetComponents<T>());
			foreach (Transform child in m_transform.m_listChild)
				child.gameObject.CollectInChildren(list);
		}

		public void SendMessage(string methodName, object value) { Engine.SendMessage(this, methodName, value); }
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject == null ? null : m_gameObject.transform; } }
		public override string name
		{
			get { return m_gameObject == null ? base.name : m_gameObject.name; }
			set { if (m_gameObject == null) base.name = value; else m_gameObject.name = value; }
		}
		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }

		// Shortcuts of the older engine.
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		/// <summary>
		/// Unity marks both of these shortcuts obsolete as errors, so code that uses them does not
		/// compile against it. Here each returns the first matching component.
		/// </summary>
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public bool CompareTag(string strTag) { return m_gameObject.tag == strTag; }
		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component
	{
		[SerializeField] private bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				if (this is MonoBehaviour && m_gameObject != null)
					Engine.SyncBehaviour((MonoBehaviour)this);
			}
		}

		public bool isActiveAndEnabled { get { return m_Enabled && m_gameObject != null && m_gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_bAwoken;
		internal bool m_bOnEnabled;
		internal bool m_bStarted;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
	}

	public class Transform : Component
	{
		[SerializeField] private Vector3 m_LocalPosition = Vector3.zero;
		[SerializeField] private Vector3 m_LocalScale = Vector3.one;
		internal Transform m_parent;
		internal readonly List<Transform> m_listChild = new List<Transform>();

		internal void CopyFrom(Transform t)
		{
			m_LocalPosition = t.m_LocalPosition;
			m_LocalScale = t.m_LocalScale;
			m_parent = t.m_parent;
			if (m_parent != null)
				m_parent.m_listChild[m_parent.m_listChild.IndexOf(t)] = this;
			m_listChild.AddRange(t.m_listChild);
			foreach (Transform child in m_listChild)
				child.m_parent = this;
		}

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		// World position = parent's world position + parent's world scale * local position (no rotation).
		public Vector3 position
		{
			get { return m_parent == null ? m_LocalPosition : m_parent.position + Vector3.Scale(m_parent.lossyScale, m_LocalPosition); }
			set { m_LocalPosition = m_parent == null ? value : Divide(value - m_parent.position, m_parent.lossyScale); }
		}

		public Vector3 lossyScale
		{
			get { return m_parent == null ? m_LocalScale : Vector3.Scale(m_parent.lossyScale, m_LocalScale); }
		}

		private static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
		}

		public Transform parent { get { return m_parent; } }
		public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }

		// Every caller keeps the world position.
		public void SetParent(Transform p, bool worldPositionStays) { SetParent(p); }

		/// <summary>
		/// Both overloads end here. A false worldPositionStays, which in Unity keeps the local
		/// position and scale, therefore has no effect.
		/// </summary>
		public void SetParent(Transform p)
		{
			Vector3 vecPosition = position;
			Vector3 vecScale = lossyScale;
			if (m_parent != null)
				m_parent.m_listChild.Remove(this);
			m_parent = p;
			if (p != null)
				p.m_listChild.Add(this);
			position = vecPosition;
			m_LocalScale = p == null ? vecScale : Divide(vecScale, p.lossyScale);
			Engine.SyncTree(gameObject);
		}

		public int childCount { get { return m_listChild.Count; } }
	}

	public sealed class RectTransform : Transform
	{
		[SerializeField] private Vector2 m_SizeDelta = new Vector2(100f, 100f);

		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
	}
}
