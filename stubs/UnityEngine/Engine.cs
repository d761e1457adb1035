// Stand-in for the Unity engine (UnityEngine): its core — the object registry, lifecycle callbacks by reflection,
// coroutines, Instantiate, Destroy, scene loading and the frame loop. EngineHost is the public face of it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

#pragma warning disable SYSLIB0050
namespace UnityEngine
{
	internal static class Engine
	{
		/// <summary>
		/// Every frame counts as a fixed 1/30 s in this stub, unlike Unity, which measures
		/// WaitForSeconds and delayed Destroy in scaled game time.
		/// </summary>
		internal const float FrameTime = 1f / 30f;
		private const BindingFlags AnyInstance = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		// Every live GameObject in creation order; prefab templates are in it too, marked m_bTemplate.
		internal static readonly List<GameObject> s_listObject = new List<GameObject>();
		internal static readonly Dictionary<string, Action> s_dicScene = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Func<GameObject>> s_dicPrefabBuilder = new Dictionary<string, Func<GameObject>>();
		internal static readonly Dictionary<string, GameObject> s_dicPrefab = new Dictionary<string, GameObject>();
		private static readonly List<Coroutine> s_listCoroutine = new List<Coroutine>();
		private static readonly List<KeyValuePair<Object, int>> s_listDestroy = new List<KeyValuePair<Object, int>>();
		private static readonly List<AsyncOperation> s_listAsync = new List<AsyncOperation>();
		private static readonly Dictionary<(Type, string, int), MethodInfo> s_dicMethod = new Dictionary<(Type, string, int), MethodInfo>();
		private static readonly Dictionary<Type, List<FieldInfo>> s_dicFields = new Dictionary<Type, List<FieldInfo>>();

		internal static int s_nFrame;
		internal static int s_nTemplateDepth;
		internal static int s_nSceneBuilding;
		internal static string s_strScene = "";
		internal static string s_strPendingScene;
		internal static bool s_bQuit;
		internal static readonly List<string> s_listUrl = new List<string>();

		internal static void Register(GameObject go)
		{
			go.m_bTemplate = s_nTemplateDepth > 0;
			s_listObject.Add(go);
		}

		internal static bool ActiveInHierarchy(GameObject go)
		{
			for (Transform t = go.m_transform; t != null; t = t.m_parent)
				if (!t.m_gameObject.m_bActive)
					return false;
			return true;
		}

		internal static bool InScene(GameObject go) { return !go.m_bDestroyed && !go.m_bTemplate; }

		/// <summary>
		/// Rounds up to whole frames. The small margin keeps float error from adding a frame: 0.1 s
		/// gives 3 frames, and 0.05 s gives 2.
		/// </summary>
		internal static int FramesFor(float fSeconds) { return Math.Max(0, (int)Math.Ceiling(fSeconds / FrameTime - 1e-3)); }

		// ---- lifecycle ----

		internal static void SyncTree(GameObject go)
		{
			if (go.m_bDestroyed || go.m_bTemplate || s_nSceneBuilding > 0)
				return;
			foreach (Component c in go.m_listComponent.ToArray())
				if (c is MonoBehaviour)
					SyncBehaviour((MonoBehaviour)c);
			foreach (Transform child in go.m_transform.m_listChild.ToArray())
				SyncTree(child.m_gameObject);
		}

		// Brings a behaviour's callbacks in line with its state: Awake (and OnApplicationPause(false), as the engine sends it
		// while a behaviour initializes) once when first active, OnEnable/OnDisable on change.
		internal static void SyncBehaviour(MonoBehaviour mb)
		{
			GameObject go = mb.m_gameObject;
			if (mb.m_bDestroyed || go.m_bTemplate || s_nSceneBuilding > 0)
				return;
			bool bActive = ActiveInHierarchy(go);
			if (bActive && !mb.m_bAwoken)
			{
				mb.m_bAwoken = true;
				Call(mb, "Awake");
				Call(mb, "OnApplicationPause", false);
				bActive = ActiveInHierarchy(go);
			}
			bool bWant = bActive && mb.enabled;
			if (bWant && !mb.m_bOnEnabled)
			{
				mb.m_bOnEnabled = true;
				Call(mb, "OnEnable");
			}
			else if (!bWant && mb.m_bOnEnabled)
			{
				mb.m_bOnEnabled = false;
				Call(mb, "OnDisable");
			}
			if (!bActive)
				StopCoroutine(mb);
		}

		private static MethodInfo FindMethod(Type type, string name, int nParams)
		{
			(Type, string, int) key = (type, name, nParams);
			MethodInfo found;
			if (s_dicMethod.TryGetValue(key, out found))
				return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(AnyInstance))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == nParams)
					{
						found = m;
						break;
					}
			s_dicMethod[key] = found;
			return found;
		}

		internal static void Call(MonoBehaviour mb, string name, params object[] args)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, args.Length);
			if (m == null)
				return;
			Invoke(mb, m, args, name);
		}

		private static void Invoke(MonoBehaviour mb, MethodInfo m, object[] args, string what)
		{
			try
			{
				m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				LogException(e.InnerException, mb.GetType().Name + "." + what);
			}
		}

		internal static void LogException(Exception e, string where)
		{
			string[] lines = (e.StackTrace ?? "").Split('\n');
			string trace = string.Join("\n", Array.FindAll(lines, l => !l.Contains("System.Reflection.") && !l.Contains("InvokeStub_")));
			Console.Error.WriteLine(e.GetType().Name + " in " + where + ": " + e.Message + Environment.NewLine + trace);
		}

		internal static void SendMessage(GameObject go, string name, object value)
		{
			if (go.m_bDestroyed || !ActiveInHierarchy(go))
				return;
			bool bFound = false;
			foreach (Component c in go.m_listComponent.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_bDestroyed)
					continue;
				MethodInfo m1 = FindMethod(mb.GetType(), name, 1);
				if (m1 == null)
					continue;
				Invoke(mb, m1, new object[] { value }, name);
				bFound = true;
			}
			if (!bFound)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			if (mb.m_bDestroyed || mb.m_gameObject.m_bTemplate || !ActiveInHierarchy(mb.m_gameObject))
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(mb, routine);
			s_listCoroutine.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutine(MonoBehaviour mb)
		{
			foreach (Coroutine co in s_listCoroutine)
				if (co.m_owner == mb)
					co.m_bDone = true;
		}

		// Runs the coroutine up to its next yield; a nested enumerator runs inside it, its end resumes the outer one.
		private static void Step(Coroutine co)
		{
			while (!co.m_bDone)
			{
				IEnumerator top = co.m_stack.Peek();
				bool bMore;
				try
				{
					bMore = top.MoveNext();
				}
				catch (Exception e)
				{
					LogException(e, "coroutine of " + co.m_owner.GetType().Name);
					co.m_bDone = true;
					return;
				}
				if (co.m_bDone)
					return;
				if (!bMore)
				{
					co.m_stack.Pop();
					if (co.m_stack.Count == 0)
						co.m_bDone = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator)
				{
					co.m_stack.Push((IEnumerator)y);
					continue;
				}
				co.m_wait = y;
				co.m_nYieldFrame = s_nFrame;
				co.m_bEndOfFrame = y is WaitForEndOfFrame;
				if (y is WaitForSeconds)
					co.m_nDueFrame = s_nFrame + FramesFor(((WaitForSeconds)y).m_fSeconds);
				return;
			}
		}

		private static bool Ready(Coroutine co)
		{
			if (s_nFrame <= co.m_nYieldFrame)
				return false;
			if (co.m_wait is WaitForSeconds)
				return s_nFrame >= co.m_nDueFrame;
			if (co.m_wait is AsyncOperation)
				return ((AsyncOperation)co.m_wait).isDone;
			return true;
		}

		private static void RunCoroutines(bool bEndOfFrame)
		{
			List<Coroutine> list = s_listCoroutine.FindAll(co => !co.m_bDone && co.m_bEndOfFrame == bEndOfFrame);
			foreach (Coroutine co in list)
				if (!co.m_bDone && (bEndOfFrame || (!co.m_bEndOfFrame && Ready(co))))
					Step(co);
		}

		// ---- Instantiate ----

		internal static Object Instantiate(Object original)
		{
			// The original must be a GameObject. Unlike Unity, where passing a component clones
			// that component's whole object and returns the copied component, any other Object
			// fails this cast.
			GameObject src = (GameObject)original;

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject dst = CloneTree(src, null, map, pairs);
			dst.name = src.name + "(Clone)";
			foreach (KeyValuePair<Component, Component> pair in pairs)
				CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, 0);
			SyncTree(dst);
			return map[original];
		}

		private static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject dst = new GameObject(src.name, src.m_transform is RectTransform);
			dst.m_bActive = src.m_bActive;
			dst.tag = src.tag;
			map[src] = dst;
			map[src.m_transform] = dst.m_transform;
			pairs.Add(new KeyValuePair<Component, Component>(src.m_transform, dst.m_transform));
			if (parent != null)
			{
				dst.m_transform.m_parent = parent;
				parent.m_listChild.Add(dst.m_transform);
			}
			foreach (Component c in src.m_listComponent)
			{
				if (c is Transform)
					continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				dst.Attach(copy);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in src.m_transform.m_listChild)
				CloneTree(child.m_gameObject, dst.m_transform, map, pairs);
			return dst;
		}

		// The fields the engine would serialize: public or [SerializeField], not static/readonly/[NonSerialized], of a serializable type.
		private static List<FieldInfo> SerializedFields(Type type)
		{
			List<FieldInfo> list;
			if (s_dicFields.TryGetValue(type, out list))
				return list;
			list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(AnyInstance))
					if (!f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType, true))
						list.Add(f);
			s_dicFields[type] = list;
			return list;
		}

		private static bool IsSerializable(Type t, bool bAllowCollection)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t))
				return true;
			if (t.IsArray)
				return bAllowCollection && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return bAllowCollection && IsSerializable(t.GetGenericArguments()[0], false);
			return (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsGenericType && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t)
				&& !(t.Namespace ?? "").StartsWith("System");
		}

		private static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int nDepth)
		{
			foreach (FieldInfo f in SerializedFields(type))
				f.SetValue(dst, CopyValue(f.GetValue(src), map, nDepth));
		}

		private static object CopyValue(object v, Dictionary<Object, Object> map, int nDepth)
		{
			if (v == null)
				return null;
			Object o = v as Object;
			if (!ReferenceEquals(o, null))
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = v.GetType();
			if (t.IsValueType || v is string)
				return v;
			if (v is UnityEventBase)
				return ((UnityEventBase)v).CloneRemapped(target =>
				{
					Object mapped;
					return target is Object && map.TryGetValue((Object)target, out mapped) ? mapped : target;
				});
			if (v is Array)
			{
				Array a = (Array)v;
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					copy.SetValue(CopyValue(a.GetValue(i), map, nDepth + 1), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v)
					copy.Add(CopyValue(item, map, nDepth + 1));
				return copy;
			}
			if (nDepth > 7)
				return null;
			object instance = Activator.CreateInstance(t, true);
			CopyFields(v, instance, t, map, nDepth + 1);
			return instance;
		}

		// ---- Destroy ----

		internal static void Destroy(Object obj, float t)
		{
			if (Object.IsNull(obj))
				return;
			s_listDestroy.Add(new KeyValuePair<Object, int>(obj, s_nFrame + FramesFor(t)));
		}

		private static void ProcessDestroys()
		{
			List<KeyValuePair<Object, int>> due = s_listDestroy.FindAll(p => p.Value <= s_nFrame);
			s_listDestroy.RemoveAll(p => p.Value <= s_nFrame);
			foreach (KeyValuePair<Object, int> p in due)
				DestroyNow(p.Key);
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj))
				return;
			GameObject go = obj as GameObject;
			// An asset, such as a texture, has no callbacks or children: it only becomes null.
			if (go == null)
			{
				// A component destroyed on its own also ends up here. It is only marked, so unlike
				// Unity its OnDisable and OnDestroy do not run.
				obj.m_bDestroyed = true;
				return;
			}
			DestroyCallbacks(go);
			if (go.m_transform.m_parent != null)
				go.m_transform.m_parent.m_listChild.Remove(go.m_transform);
			go.m_transform.m_parent = null;
			MarkDestroyed(go);
			s_listObject.RemoveAll(o => o.m_bDestroyed);
		}

		private static void DestroyCallbacks(MonoBehaviour mb)
		{
			if (mb.m_bOnEnabled)
			{
				mb.m_bOnEnabled = false;
				Call(mb, "OnDisable");
			}
			if (mb.m_bAwoken)
				Call(mb, "OnDestroy");
			StopCoroutine(mb);
		}

		private static void DestroyCallbacks(GameObject go)
		{
			foreach (Component c in go.m_listComponent.ToArray())
				if (c is MonoBehaviour && !c.m_bDestroyed)
					DestroyCallbacks((MonoBehaviour)c);
			foreach (Transform child in go.m_transform.m_listChild.ToArray())
				DestroyCallbacks(child.m_gameObject);
		}

		private static void MarkDestroyed(GameObject go)
		{
			go.m_bDestroyed = true;
			foreach (Component c in go.m_listComponent)
			{
				c.m_bDestroyed = true;
				if (c is MonoBehaviour)
					StopCoroutine((MonoBehaviour)c);
			}
			foreach (Transform child in go.m_transform.m_listChild)
				MarkDestroyed(child.m_gameObject);
		}

		/// <summary>
		/// Accepts only a component. Unity also accepts a GameObject, but a GameObject passed here
		/// fails the cast.
		/// </summary>
		internal static void DontDestroyOnLoad(Object target)
		{
			((Component)target).transform.root.m_gameObject.m_bKeep = true;
		}

		internal static List<Object> FindObjectsOfType(Type type)
		{
			List<Object> list = new List<Object>();
			foreach (GameObject go in s_listObject)
			{
				if (!InScene(go) || !ActiveInHierarchy(go))
					continue;
				foreach (Component c in go.m_listComponent)
					if (type.IsInstanceOfType(c))
						list.Add(c);
			}
			return list;
		}

		internal static Object FindObjectOfType(Type type)
		{
			List<Object> list = FindObjectsOfType(type);
			return list.Count > 0 ? list[0] : null;
		}

		// ---- scenes and prefabs ----

		internal static GameObject GetPrefab(string path)
		{
			GameObject go;
			if (s_dicPrefab.TryGetValue(path, out go) && !Object.IsNull(go))
				return go;
			Func<GameObject> build;
			if (!s_dicPrefabBuilder.TryGetValue(path, out build))
				return null;
			s_nTemplateDepth++;
			try
			{
				go = build();
			}
			finally
			{
				s_nTemplateDepth--;
			}
			s_dicPrefab[path] = go;
			return go;
		}

		internal static AsyncOperation RequestScene(string name)
		{
			s_strPendingScene = name;
			AsyncOperation op = new AsyncOperation();
			s_listAsync.Add(op);
			return op;
		}

		internal static void LoadSceneNow(string name)
		{
			Action build = s_dicScene[name];
			foreach (GameObject go in s_listObject.ToArray())
				if (InScene(go) && go.m_transform.m_parent == null && !go.m_bKeep)
					DestroyNow(go);
			s_strScene = name;
			s_nSceneBuilding++;
			try
			{
				build();
			}
			finally
			{
				s_nSceneBuilding--;
			}
			foreach (GameObject go in s_listObject.ToArray())
				if (InScene(go) && go.m_transform.m_parent == null)
					SyncTree(go);
			foreach (AsyncOperation op in s_listAsync)
				op.m_bDone = true;
			s_listAsync.Clear();
		}

		// ---- frame ----

		private static bool Running(MonoBehaviour mb)
		{
			return !mb.m_bDestroyed && mb.m_bAwoken && mb.enabled && InScene(mb.m_gameObject) && ActiveInHierarchy(mb.m_gameObject);
		}

		internal static List<MonoBehaviour> LiveBehaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in s_listObject.ToArray())
				if (InScene(go) && ActiveInHierarchy(go))
					foreach (Component c in go.m_listComponent)
						if (c is MonoBehaviour)
							list.Add((MonoBehaviour)c);
			return list;
		}

		internal static void Frame()
		{
			s_nFrame++;
			Input.BeginFrame();
			try
			{
				// Each frame calls only Start and then Update. Unlike Unity, LateUpdate and
				// FixedUpdate never run on any behaviour.
				List<MonoBehaviour> list = LiveBehaviours();
				foreach (MonoBehaviour mb in list)
					if (!mb.m_bStarted && Running(mb))
					{
						mb.m_bStarted = true;
						Call(mb, "Start");
					}
				foreach (MonoBehaviour mb in list)
					if (mb.m_bStarted && Running(mb))
						Call(mb, "Update");
				EngineHost.RaiseOnFrame();
				RunCoroutines(false);
				RunCoroutines(true);
				s_listCoroutine.RemoveAll(co => co.m_bDone);
				ProcessDestroys();
				if (s_strPendingScene != null)
				{
					string name = s_strPendingScene;
					s_strPendingScene = null;
					LoadSceneNow(name);
				}
			}
			finally
			{
				Input.EndFrame();
			}
		}

		internal static void Reset()
		{
			foreach (GameObject go in s_listObject)
			{
				go.m_bDestroyed = true;
				foreach (Component c in go.m_listComponent)
					c.m_bDestroyed = true;
			}
			s_listObject.Clear();
			s_dicScene.Clear();
			s_dicPrefabBuilder.Clear();
			s_dicPrefab.Clear();
			s_listCoroutine.Clear();
			s_listDestroy.Clear();
			s_listAsync.Clear();
			s_nFrame = 0;
			s_nTemplateDepth = 0;
			s_nSceneBuilding = 0;
			s_strScene = "";
			s_strPendingScene = null;
			s_bQuit = false;
			s_listUrl.Clear();
		}
	}
}
