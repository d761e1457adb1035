using UnityEngine;

/// <summary>
/// MonoBehaviour singleton: the one placed in the scene, else one made on first access.
/// </summary>
public class CSingletonGameObj<T> : MonoBehaviour where T : MonoBehaviour {
	public static T g_Instance;
	public static T Instance
	{
		get
		{
			if (g_Instance == null)
			{
				g_Instance = FindObjectOfType(typeof(T)) as T;

				if (g_Instance == null)
				{
					GameObject obj = new GameObject();
					obj.name = typeof(T).Name;
					g_Instance = obj.AddComponent<T>();
				}
			}
			return g_Instance;
		}
	}
}
