// Stands in for the Voxel Busters native plug-in's web view: it prints the page it would show.
using System;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
	public enum eWebviewControlType { CLOSE_BUTTON }

	public class WebView : MonoBehaviour
	{
		public Color BackgroundColor { get; set; }
		public eWebviewControlType ControlType { get; set; }
		public string URL { get; private set; }

		public void SetFullScreenFrame()
		{
		}

		public void LoadRequest(string url)
		{
			URL = url;
		}

		public void Show()
		{
			Console.WriteLine("WebView: " + URL);
		}
	}
}
