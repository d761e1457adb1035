// Stand-in for the Unity engine (UnityEngine): renderers, audio, particles, camera, colliders with the one ray test,
// textures and sprites. State only: nothing is drawn or heard.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] private int m_SortingOrder;
		[SerializeField] private string m_SortingLayerName = "Default";

		public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
		public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }
		/// <summary>
		/// A renderer other than a sprite gets a zero-size box at its position, unlike Unity, which
		/// bounds what the renderer draws.
		/// </summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public sealed class SpriteRenderer : Renderer
	{
		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private Color m_Color = Color.white;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }

		// The sprite's bounds scaled by the world scale, around the world position.
		public override Bounds bounds
		{
			get
			{
				if (m_Sprite == null)
					return new Bounds(transform.position, Vector3.zero);
				Vector3 scale = transform.lossyScale;
				Bounds b = m_Sprite.bounds;
				Vector3 size = Vector3.Scale(b.size, scale);
				return new Bounds(transform.position + Vector3.Scale(b.center, scale), new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)));
			}
		}
	}

	public sealed class ParticleSystemRenderer : Renderer { }

	/// <summary>
	/// Has no members, so none of Unity's particle playback or settings exist here.
	/// </summary>
	public sealed class ParticleSystem : Component { }

	public sealed class AudioClip : Object { }

	public sealed class AudioSource : Behaviour
	{
		[SerializeField] private AudioClip m_Clip;
		[SerializeField] private bool m_Loop;
		[SerializeField] private bool m_Mute;
		[SerializeField] private bool m_PlayOnAwake = true;
		private bool m_bPlaying;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool mute { get { return m_Mute; } set { m_Mute = value; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
		// No sound is played: a source counts as playing from Play until Stop.
		public bool isPlaying { get { return m_bPlaying; } }
		public void Play() { m_bPlaying = true; }
		public void Stop() { m_bPlaying = false; }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}

	public sealed class BoxCollider : Component
	{
		[SerializeField] private Vector3 m_Center = Vector3.zero;
		[SerializeField] private Vector3 m_Size = Vector3.one;

		/// <summary>
		/// Read-only in this stub, unlike Unity, where a collider's center can be set.
		/// </summary>
		public Vector3 center { get { return m_Center; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }
	}

	public struct RaycastHit
	{
		public BoxCollider collider { get; internal set; }
		public Transform transform { get { return collider.transform; } }
		public float distance { get; internal set; }
	}

	public static class Physics
	{
		// Hits the nearest BoxCollider, active in the scene, whose box holds the ray's x and y.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			bool bHit = false;
			foreach (Object o in Engine.FindObjectsOfType(typeof(BoxCollider)))
			{
				BoxCollider box = (BoxCollider)o;
				Vector3 scale = box.transform.lossyScale;
				Vector3 center = box.transform.position + Vector3.Scale(box.center, scale);
				Vector3 half = Vector3.Scale(box.size, scale) * 0.5f;
				half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
				Vector3 p = ray.origin;
				if (p.x < center.x - half.x || p.x > center.x + half.x || p.y < center.y - half.y || p.y > center.y + half.y)
					continue;
				// The distance is the gap along z from the ray origin to the box's near face, and
				// it is 0 when the origin is at or inside that face. Unity measures the distance
				// along the ray's direction instead.
				float fDistance = Math.Max(0f, center.z - half.z - p.z);
				if (bHit && fDistance >= hitInfo.distance)
					continue;
				bHit = true;
				hitInfo.collider = box;
				hitInfo.distance = fDistance;
			}
			return bHit;
		}
	}

	// Orthographic, 100 screen pixels per world unit, the screen centre on the camera's position.
	public sealed class Camera : Behaviour
	{
		internal const float PixelsPerUnit = 100f;

		// The active camera tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (Object o in Engine.FindObjectsOfType(typeof(Camera)))
					if (((Camera)o).CompareTag("MainCamera"))
						return (Camera)o;
				return null;
			}
		}

		internal static Vector3 ToWorld(Vector3 camPos, Vector3 p)
		{
			return new Vector3(camPos.x + (p.x - Screen.width / 2f) / PixelsPerUnit, camPos.y + (p.y - Screen.height / 2f) / PixelsPerUnit, camPos.z + p.z);
		}

		internal static Vector3 ToScreen(Vector3 camPos, Vector3 w)
		{
			return new Vector3((w.x - camPos.x) * PixelsPerUnit + Screen.width / 2f, (w.y - camPos.y) * PixelsPerUnit + Screen.height / 2f, w.z - camPos.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) { return ToWorld(transform.position, position); }
		public Ray ScreenPointToRay(Vector3 position) { return new Ray(ToWorld(transform.position, new Vector3(position.x, position.y, 0f))); }
	}

	public enum TextureFormat { ARGB32 = 5 }

	// Pixels in memory, row 0 at the bottom as in the engine.
	public sealed class Texture2D : Object
	{
		private int m_nWidth;
		private int m_nHeight;
		private Color[] m_pixels;

		public Texture2D(int width, int height) { m_nWidth = width; m_nHeight = height; }
		/// <summary>
		/// The format and mipChain arguments are ignored: pixels are always held as Color values,
		/// unlike Unity, which stores the texture in the given format.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

		public int width { get { return m_nWidth; } }
		public int height { get { return m_nHeight; } }

		private Color[] Pixels
		{
			get
			{
				if (m_pixels == null)
					m_pixels = new Color[m_nWidth * m_nHeight];
				return m_pixels;
			}
		}

		public Color GetPixel(int x, int y)
		{
			x = Math.Max(0, Math.Min(m_nWidth - 1, x));
			y = Math.Max(0, Math.Min(m_nHeight - 1, y));
			return Pixels[y * m_nWidth + x];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < m_nWidth && y < m_nHeight)
				Pixels[y * m_nWidth + x] = color;
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					SetPixel(x + i, y + j, colors[j * blockWidth + i]);
		}

		// Nothing is rendered: the screen reads back black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int j = 0; j < (int)source.height; j++)
				for (int i = 0; i < (int)source.width; i++)
					SetPixel(destX + i, destY + j, Color.black);
		}

		/// <summary>
		/// Does nothing, because set pixels are already what GetPixel and EncodeToPNG read. Unity
		/// uploads the pixels to the GPU here.
		/// </summary>
		public void Apply() { }

		public bool LoadImage(byte[] data)
		{
			ImageResult image;
			try
			{
				image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception)
			{
				return false;
			}
			m_nWidth = image.Width;
			m_nHeight = image.Height;
			m_pixels = new Color[m_nWidth * m_nHeight];
			for (int y = 0; y < m_nHeight; y++)
				for (int x = 0; x < m_nWidth; x++)
				{
					int i = ((m_nHeight - 1 - y) * m_nWidth + x) * 4;
					m_pixels[y * m_nWidth + x] = new Color(image.Data[i] / 255f, image.Data[i + 1] / 255f, image.Data[i + 2] / 255f, image.Data[i + 3] / 255f);
				}
			return true;
		}

		public byte[] EncodeToPNG()
		{
			byte[] data = new byte[m_nWidth * m_nHeight * 4];
			for (int y = 0; y < m_nHeight; y++)
				for (int x = 0; x < m_nWidth; x++)
				{
					Color c = Pixels[y * m_nWidth + x];
					int i = ((m_nHeight - 1 - y) * m_nWidth + x) * 4;
					data[i] = ToByte(c.r);
					data[i + 1] = ToByte(c.g);
					data[i + 2] = ToByte(c.b);
					data[i + 3] = ToByte(c.a);
				}
			using (MemoryStream stream = new MemoryStream())
			{
				new ImageWriter().WritePng(data, m_nWidth, m_nHeight, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
				return stream.ToArray();
			}
		}

		private static byte ToByte(float f) { return (byte)Math.Round(Math.Max(0f, Math.Min(1f, f)) * 255f); }
	}

	public sealed class Sprite : Object
	{
		private Texture2D m_texture;
		private Rect m_rect;
		private Vector2 m_pivot;
		private float m_fPixelsPerUnit;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			Sprite s = new Sprite();
			s.m_texture = texture;
			s.m_rect = rect;
			s.m_pivot = pivot;
			s.m_fPixelsPerUnit = pixelsPerUnit;
			return s;
		}

		public Texture2D texture { get { return m_texture; } }
		public Rect rect { get { return m_rect; } }

		public Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(m_rect.width / m_fPixelsPerUnit, m_rect.height / m_fPixelsPerUnit, 0.2f);
				Vector3 center = new Vector3((0.5f - m_pivot.x) * size.x, (0.5f - m_pivot.y) * size.y, 0f);
				return new Bounds(center, size);
			}
		}
	}

	public sealed class Font : Object { }
}
