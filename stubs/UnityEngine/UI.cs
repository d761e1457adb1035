// Stand-in for the Unity engine's UI (UnityEngine.Events, UnityEngine.EventSystems, UnityEngine.UI): events, the
// event trigger, Graphic/Image/Text and Button. Clicks come from EngineHost.Tap; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		internal List<Delegate> m_listListener = new List<Delegate>();

		// A copy for Instantiate: listeners whose target is in the copied tree point at the copy.
		internal UnityEventBase CloneRemapped(Func<object, object> remap)
		{
			UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
			foreach (Delegate d in m_listListener)
			{
				object target = d.Target == null ? null : remap(d.Target);
				copy.m_listListener.Add(ReferenceEquals(target, d.Target) ? d : d.Method.CreateDelegate(d.GetType(), target));
			}
			return copy;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { m_listListener.Add(call); }

		public void Invoke()
		{
			foreach (Delegate d in m_listListener.ToArray())
				((UnityAction)d)();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { m_listListener.Add(call); }

		public void Invoke(T0 arg0)
		{
			foreach (Delegate d in m_listListener.ToArray())
				((UnityAction<T0>)d)(arg0);
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class BaseEventData { }

	/// <summary>
	/// Unity's EventTriggerType has many pointer and drag events; only PointerClick, with the same
	/// value 4, exists here.
	/// </summary>
	public enum EventTriggerType { PointerClick = 4 }

	public class EventTrigger : MonoBehaviour
	{
		[Serializable]
		public class TriggerEvent : UnityEvent<BaseEventData> { }

		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		[SerializeField] private List<Entry> m_Delegates;

		public List<Entry> triggers
		{
			get
			{
				if (m_Delegates == null)
					m_Delegates = new List<Entry>();
				return m_Delegates;
			}
			set { m_Delegates = value; }
		}

		// The older engine's name for triggers.
		public List<Entry> delegates { get { return triggers; } set { triggers = value; } }

		internal bool HasClick { get { return triggers.Exists(e => e.eventID == EventTriggerType.PointerClick); } }

		internal void Click(BaseEventData data)
		{
			foreach (Entry e in triggers.ToArray())
				if (e.eventID == EventTriggerType.PointerClick)
					e.callback.Invoke(data);
		}
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] private Color m_Color = Color.white;
		private float m_fFadeFrom = 1f;
		private float m_fFadeTo = 1f;
		private float m_fFadeStart;
		private float m_fFadeDuration;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }

		// The alpha multiplier that CrossFadeAlpha moves over time (the engine's CanvasRenderer alpha).
		internal float FadeAlpha
		{
			get
			{
				if (m_fFadeDuration <= 0f)
					return m_fFadeTo;
				return Mathf.Lerp(m_fFadeFrom, m_fFadeTo, (Time.time - m_fFadeStart) / m_fFadeDuration);
			}
		}

		/// <summary>
		/// ignoreTimeScale is ignored, since there is no time scale here. The fade is read from
		/// FadeAlpha against Time.time and leaves color untouched, as Unity's CanvasRenderer alpha
		/// does.
		/// </summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			m_fFadeFrom = FadeAlpha;
			m_fFadeTo = alpha;
			m_fFadeStart = Time.time;
			m_fFadeDuration = duration;
		}
	}

	public class Image : Graphic
	{
		[SerializeField] private Sprite m_Sprite;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

		public void SetNativeSize()
		{
			if (m_Sprite != null)
				rectTransform.sizeDelta = m_Sprite.rect.size;
		}
	}

	public class Text : Graphic
	{
		[SerializeField] private string m_Text = "";
		[SerializeField] private Font m_Font;

		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public Font font { get { return m_Font; } set { m_Font = value; } }
	}

	public class Selectable : UIBehaviour
	{
		[SerializeField] private bool m_Interactable = true;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public virtual bool IsInteractable() { return m_Interactable; }
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } }

		internal void Press()
		{
			if (IsActive() && IsInteractable())
				m_OnClick.Invoke();
		}
	}
}
