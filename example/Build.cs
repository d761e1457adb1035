using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Example
{
	/// <summary>
	/// Registers every scene and prefab, and holds the small helpers the builders share.
	/// </summary>
	public static class Scenes
	{
		public static void RegisterAll()
		{
			MainScene.Register();
			GameScene.Register();
			ShopScene.Register();
			RankingScene.Register();
		}
	}

	public static class Build
	{
		public static GameObject Obj(string name, GameObject parent = null)
		{
			GameObject obj = new GameObject(name);
			if (parent != null)
				obj.transform.SetParent(parent.transform);
			return obj;
		}

		public static T Add<T>(string name, GameObject parent) where T : Component
		{
			return Obj(name, parent).AddComponent<T>();
		}

		public static Text Text(string name, GameObject parent)
		{
			return Add<Text>(name, parent);
		}

		public static Image Image(string name, GameObject parent, string spritePath = null)
		{
			Image ui = Add<Image>(name, parent);
			if (spritePath != null)
				ui.sprite = Resources.Load(spritePath, typeof(Sprite)) as Sprite;
			return ui;
		}

		// In a prefab, pass a method of a component of the prefab: Instantiate points it at the copy.
		public static GameObject Button(string name, GameObject parent, UnityAction onClick)
		{
			GameObject obj = Obj(name, parent);
			obj.AddComponent<Image>();
			obj.AddComponent<Button>().onClick.AddListener(onClick);
			return obj;
		}

		// A label over its shadow copy: the object's own Text is the shadow, CLayerText.m_Text the child label.
		public static GameObject LayerText(string name, GameObject parent)
		{
			GameObject obj = Text(name, parent).gameObject;
			obj.AddComponent<CLayerText>().m_Text = Text(name + "Label", obj);
			return obj;
		}

		public static GameObject At(GameObject obj, float x, float y)
		{
			obj.transform.localPosition = new Vector3(x, y, 0.0f);
			return obj;
		}
	}
}
