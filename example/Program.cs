/*
 * Runs the game from the console. It reads an optional save directory, resets EngineHost with it,
 * registers every scene, loads "Main" and runs one second. It then reads lines until input ends,
 * "quit" is typed, or the game asks to quit. Each line goes to Command, and a scene change is
 * printed after the line that caused it.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// Plays the engine's part: loads "Main", runs frames, and passes typed commands on as input.
	/// Commands: tap NAME | touch began|moved|ended X Y | drag X1 Y1 X2 Y2 | back | wait SECONDS |
	/// pause | resume | screen | quit. Positions are screen pixels (1080x1920, origin bottom left).
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// Seconds run after most commands so their effect plays out; wait, pause and screen return
		/// before this step.
		/// </summary>
		const float STEP = 0.5f;
		/// <summary>
		/// A drag sends Began, ten Moved steps and then Ended. For "drag 100 100 200 300" the moves
		/// land at (110, 120), (120, 140), and so on to (200, 300).
		/// </summary>
		const int DRAG_FRAMES = 10;

		public static int Main(string[] args)
		{
			string strData = Path.Combine(Directory.GetCurrentDirectory(), "save");
			for (int i = 0; i < args.Length; i++)
			{
				// Any argument other than "--data DIR", including a trailing "--data" with no
				// directory, prints usage and exits with 1.
				if (args[i] == "--data" && i + 1 < args.Length)
					strData = args[++i];
				else
				{
					Console.WriteLine("usage: Example [--data DIR]");
					return 1;
				}
			}

			EngineHost.Reset(Path.GetFullPath(strData));
			Scenes.RegisterAll();
			EngineHost.LoadScene("Main");
			EngineHost.Run(1.0f);
			string strScene = EngineHost.CurrentScene;
			Console.WriteLine("scene: " + strScene);

			string strLine;
			while (!EngineHost.QuitRequested && (strLine = Console.ReadLine()) != null)
			{
				// Empty entries are dropped, so doubled spaces do not make empty words.
				string[] words = strLine.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0)
					continue;
				if (words[0] == "quit")
					break;
				string strError = Command(words, strLine.Trim());
				if (strError != null)
					Console.WriteLine(strError);
				// Scenes are compared by name, so reloading the scene that is already current
				// prints nothing.
				if (EngineHost.CurrentScene != strScene)
				{
					strScene = EngineHost.CurrentScene;
					Console.WriteLine("scene: " + strScene);
				}
			}
			if (EngineHost.QuitRequested)
				Console.WriteLine("the game quit");
			return 0;
		}

		// Gives an answer to print when the command could not be done.
		public static string Command(string[] words, string strLine)
		{
			// values[i] is NaN where word i is not a number.
			float[] values = new float[words.Length];
			// Index 0 is the command word and stays 0, which is why Numbers takes a starting
			// index.
			for (int i = 1; i < words.Length; i++)
				if (!float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
					values[i] = float.NaN;

			switch (words[0])
			{
			case "tap":
				if (words.Length < 2)
					return "usage: tap NAME";
				// Dropping the first three letters of the trimmed line keeps inner spaces, so "tap
				// Play Now" looks for "Play Now".
				string strName = strLine.Substring(3).Trim();
				if (!EngineHost.Tap(strName))
					return "no such button: " + strName;
				break;
			case "touch":
				TouchPhase phase;
				// Phase names are matched without regard to case, and Stationary and Canceled are
				// refused.
				if (words.Length != 4 || !Enum.TryParse(words[1], true, out phase) || phase == TouchPhase.Stationary || phase == TouchPhase.Canceled || !Numbers(values, 2))
					return "usage: touch began|moved|ended X Y";
				EngineHost.SetTouch(phase, new Vector2(values[2], values[3]));
				break;
			case "drag":
				if (words.Length != 5 || !Numbers(values, 1))
					return "usage: drag X1 Y1 X2 Y2";
				Vector2 vecFrom = new Vector2(values[1], values[2]);
				Vector2 vecTo = new Vector2(values[3], values[4]);
				EngineHost.SetTouch(TouchPhase.Began, vecFrom);
				EngineHost.Frame();
				for (int i = 1; i <= DRAG_FRAMES; i++)
				{
					EngineHost.SetTouch(TouchPhase.Moved, Vector2.Lerp(vecFrom, vecTo, (float)i / DRAG_FRAMES));
					EngineHost.Frame();
				}
				// No frame follows the Ended touch here; the Run(STEP) at the end of Command
				// delivers it.
				EngineHost.SetTouch(TouchPhase.Ended, vecTo);
				break;
			case "back":
				EngineHost.PressEscape();
				break;
			case "wait":
				// A negative or non-numeric time is refused.
				if (words.Length != 2 || !Numbers(values, 1) || values[1] < 0)
					return "usage: wait SECONDS";
				EngineHost.Run(values[1]);
				return null;
			case "pause":
				// Pause returns before STEP is run, while resume falls through and runs it.
				EngineHost.Pause(true);
				return null;
			case "resume":
				EngineHost.Pause(false);
				break;
			case "screen":
				Console.Write(EngineHost.ScreenPrint());
				return null;
			default:
				return "unknown command: " + words[0] + " (tap, touch, drag, back, wait, pause, resume, screen, quit)";
			}
			EngineHost.Run(STEP);
			return null;
		}

		static bool Numbers(float[] values, int nFirst)
		{
			for (int i = nFirst; i < values.Length; i++)
				if (float.IsNaN(values[i]))
					return false;
			return true;
		}
	}
}
