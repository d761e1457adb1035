// Stand-in for the Unity engine (UnityEngine): the host's side of it — registering scenes and prefabs, running frames,
// passing input, pausing, tapping UI by name and printing what is on screen. Used by example/ and tests/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");

		// Raised once per frame, after every Update and before the coroutines (the tween stand-ins run on it). Reset keeps the handlers.
		public static event Action OnFrame;

		public static string CurrentScene { get { return Engine.s_strScene; } }
		public static bool QuitRequested { get { return Engine.s_bQuit; } }
		public static List<string> OpenedUrls { get { return Engine.s_listUrl; } }

		public static void Reset(string persistentDataPath)
		{
			Engine.Reset();
			Resources.Reset();
			Input.Reset();
			AudioListener.volume = 1f;
			Random.s_random = new System.Random();
			Directory.CreateDirectory(persistentDataPath);
			Application.persistentDataPath = persistentDataPath;
			PlayerPrefs.Load();
		}

		// As Reset, with UnityEngine.Random seeded.
		public static void Reset(string persistentDataPath, int seed)
		{
			Reset(persistentDataPath);
			Random.InitState(seed);
		}

		public static void RegisterScene(string name, Action build) { Engine.s_dicScene[name] = build; }
		public static void RegisterPrefab(string path, Func<GameObject> build) { Engine.s_dicPrefabBuilder[path] = build; }

		public static void LoadScene(string name)
		{
			Engine.s_strPendingScene = null;
			Engine.LoadSceneNow(name);
		}

		public static void Frame() { Engine.Frame(); }

		public static void Run(float seconds)
		{
			int nFrames = (int)Math.Round(seconds / Engine.FrameTime);
			for (int i = 0; i < nFrames; i++)
				Engine.Frame();
		}

		public static void SetTouch(TouchPhase phase, Vector2 screenPosition) { Input.SetTouch(phase, screenPosition); }
		public static void PressEscape() { Input.PressEscape(); }

		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in Engine.LiveBehaviours())
				if (mb.m_bAwoken && !mb.m_bDestroyed)
					Engine.Call(mb, "OnApplicationPause", paused);
		}

		public static bool Tap(string name)
		{
			GameObject target = null;
			for (int i = Engine.s_listObject.Count - 1; i >= 0 && target == null; i--)
			{
				GameObject go = Engine.s_listObject[i];
				if (go.name != name || !Engine.InScene(go) || !Engine.ActiveInHierarchy(go))
					continue;
				Button button = go.GetComponent<Button>();
				EventTrigger trigger = go.GetComponent<EventTrigger>();
				if ((button != null && button.IsActive() && button.IsInteractable()) || (trigger != null && trigger.enabled && trigger.HasClick))
					target = go;
			}
			if (target == null)
				return false;
			foreach (Component c in target.m_listComponent.ToArray())
			{
				try
				{
					if (c is Button)
						((Button)c).Press();
					else if (c is EventTrigger && ((EventTrigger)c).enabled)
						((EventTrigger)c).Click(new BaseEventData());
				}
				catch (Exception e)
				{
					Engine.LogException(e, "click on " + name);
				}
			}
			return true;
		}

		// One line per visible thing in creation order: texts, images and sprite renderers (with their screen position).
		public static string ScreenPrint()
		{
			StringBuilder sb = new StringBuilder();
			Vector3 camPos = Camera.main.transform.position;
			foreach (GameObject go in Engine.s_listObject.ToArray())
			{
				if (!Engine.InScene(go) || !Engine.ActiveInHierarchy(go))
					continue;
				foreach (Component c in go.m_listComponent)
				{
					if (c is Text)
					{
						Text t = (Text)c;
						if (t.enabled && t.color.a * t.FadeAlpha > 0f)
							sb.Append("Text ").Append(go.name).Append(": \"").Append(t.text.Replace("\n", "\\n")).Append("\"\n");
					}
					else if (c is Image)
					{
						Image img = (Image)c;
						if (img.enabled && img.sprite != null && img.color.a * img.FadeAlpha > 0f)
							sb.Append("Image ").Append(go.name).Append(" \"").Append(img.sprite.name).Append("\"\n");
					}
					else if (c is SpriteRenderer)
					{
						SpriteRenderer r = (SpriteRenderer)c;
						if (r.sprite != null && r.color.a > 0f)
						{
							Vector3 p = Camera.ToScreen(camPos, r.transform.position);
							sb.Append("Sprite ").Append(go.name).Append(" \"").Append(r.sprite.name).Append("\" @")
								.Append((int)Math.Round(p.x, MidpointRounding.AwayFromZero)).Append(',')
								.Append((int)Math.Round(p.y, MidpointRounding.AwayFromZero)).Append('\n');
						}
					}
				}
			}
			return sb.ToString();
		}

		internal static void RaiseOnFrame()
		{
			if (OnFrame == null)
				return;
			foreach (Action handler in OnFrame.GetInvocationList())
			{
				try
				{
					handler();
				}
				catch (Exception e)
				{
					Engine.LogException(e, "OnFrame handler");
				}
			}
		}
	}
}
