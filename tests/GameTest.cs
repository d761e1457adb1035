using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Example;
using UnityEngine;
using UnityEngine.Advertisements;
using VoxelBusters.NativePlugins;
using Xunit;

// The engine stand-in is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets its own data folder and a fresh start of the program: the scenes of example/,
/// driven through the example's own commands and frames.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string m_strData = Path.Combine(Path.GetTempPath(), "gametest_" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Boot();
	}

	// Starts the program anew on the same data folder, as a player reopening the app.
	protected void Boot()
	{
		ResetStatics();
		EngineHost.Reset(m_strData, 7);
		Scenes.RegisterAll();
	}

	protected void Open(string strScene)
	{
		EngineHost.LoadScene(strScene);
		EngineHost.Run(1f);
	}

	// One typed command of the example program, which must be understood.
	protected void Do(string strLine)
	{
		Assert.Null(Program.Command(strLine.Split(' ', StringSplitOptions.RemoveEmptyEntries), strLine));
	}

	// What the program prints, and logs, while the command runs.
	protected string Printed(string strLine)
	{
		TextWriter outOld = Console.Out;
		TextWriter errOld = Console.Error;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		Console.SetError(output);
		try
		{
			Do(strLine);
		}
		finally
		{
			Console.SetOut(outOld);
			Console.SetError(errOld);
		}
		return output.ToString();
	}

	// Screen x of columns 0..5 and y of rows 0..5; a drop ends 160 px below its cell.
	static readonly int[] CELL_X = { 133, 296, 459, 621, 784, 947 };
	static readonly int[] CELL_Y = { 1344, 1181, 1018, 856, 693, 530 };

	// The command that drops a queued single block on cell (nX, nY), as a player would.
	protected static string Drop(int nGroup, int nX, int nY)
	{
		return string.Format("drag {0} 260 {1} {2}", nGroup == 1 ? 320 : 760, CELL_X[nX], CELL_Y[nY] - 160);
	}

	// Saves a round as the game saves it, for PlayCount 3, and resumes it in the Game scene. The
	// board's rows top to bottom, joined by '|': '.' off, '_' empty, '$' empty coin cell, a hex digit
	// a green level. The queued groups as Blocks.
	protected CGameManager Arrange(int nTownLevel, int nShuffles, string strBoard, string strGroup1 = "0", string strGroup2 = "0",
		CBlockGroup.BlockType type1 = CBlockGroup.BlockType.Single, CBlockGroup.BlockType type2 = CBlockGroup.BlockType.Single)
	{
		string[] arrRow = strBoard.Split('|');
		List<BlockInfo> listCell = new List<BlockInfo>();
		for (int y = 0; y < 6; y++)
			for (int x = 0; x < 6; x++)
			{
				char c = arrRow[y][x];
				int nLevel = Uri.IsHexDigit(c) ? Convert.ToInt32(c.ToString(), 16) : -1;
				listCell.Add(new BlockInfo(new AXIS(x, y), c != '.', nLevel, nLevel >= 0 ? CBlock.Property.Green : CBlock.Property.NA, c == '$'));
			}
		PlayerPrefs.SetInt("PlayCount", 3);
		CPlayBackup.Instance.SaveBackup(nTownLevel, nShuffles, false, listCell);
		CPlayBackup.Instance.SaveGroupBackup(1, type1, Blocks(strGroup1));
		CPlayBackup.Instance.SaveGroupBackup(2, type2, Blocks(strGroup2));
		Open("Game");
		return Find<CGameManager>();
	}

	// A queued group's blocks, one char a block: a hex level, or R, C, X for a row, column or cross
	// item (saved as the game saves items, at level 0).
	protected static List<BlockInfo> Blocks(string strCells)
	{
		List<BlockInfo> listBlock = new List<BlockInfo>();
		foreach (char c in strCells)
		{
			int nItem = "RCX".IndexOf(c);
			listBlock.Add(new BlockInfo(new AXIS(0, 0), true, nItem >= 0 ? 0 : Convert.ToInt32(c.ToString(), 16), nItem >= 0 ? CBlock.Property.ItemRow + nItem : CBlock.Property.Green, false));
		}
		return listBlock;
	}

	// The board in Arrange's notation.
	protected static string Board(CGameManager clsGame)
	{
		string[] arrRow = new string[6];
		for (int y = 0; y < 6; y++)
			for (int x = 0; x < 6; x++)
			{
				CBlock clsBlock = clsGame.GetBlock(x, y);
				arrRow[y] += !clsBlock.IsEnabled ? '.' : clsBlock.Level >= 0 ? clsBlock.Level.ToString("x")[0] : clsBlock.IsCoinBlock ? '$' : '_';
			}
		return string.Join("|", arrRow);
	}

	protected static T Find<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	protected static T Field<T>(object obj, string strName)
	{
		for (Type type = obj.GetType(); type != null; type = type.BaseType)
		{
			FieldInfo field = type.GetField(strName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (field != null)
				return (T)field.GetValue(obj);
		}
		throw new MissingFieldException(obj.GetType().Name, strName);
	}

	protected static object Call(object obj, string strName, params object[] args)
	{
		return obj.GetType().GetMethod(strName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(obj, args);
	}

	public void Dispose()
	{
		EngineHost.Reset(Path.GetTempPath());
		Directory.Delete(m_strData, true);
	}

	// The game's singletons and caches, and the stand-ins' test settings, start as in a new process.
	// A type initializer runs once per process (invoking it again does nothing), so the first values
	// of the static fields are kept from the first call and put back each time.
	static Dictionary<FieldInfo, object> s_dicInitial;

	static void ResetStatics()
	{
		if (s_dicInitial == null)
		{
			s_dicInitial = new Dictionary<FieldInfo, object>();
			List<Type> listType = new List<Type>();
			foreach (Type type in typeof(CGameManager).Assembly.GetTypes())
			{
				if (type.IsGenericTypeDefinition)
					continue;
				listType.Add(type);
				if (type.BaseType != null && type.BaseType.IsGenericType && type.BaseType.Assembly == type.Assembly)
					listType.Add(type.BaseType);
			}
			foreach (Type type in listType)
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!field.IsLiteral && !field.IsInitOnly)
						s_dicInitial[field] = field.GetValue(null);
		}
		foreach (KeyValuePair<FieldInfo, object> pair in s_dicInitial)
			pair.Key.SetValue(null, pair.Value);
		Advertisement.TestResult = ShowResult.Finished;
		BillingStore.TestPaidProducts = new string[0];
		NPBinding.NotificationService.CancelAllLocalNotification();
	}
}
