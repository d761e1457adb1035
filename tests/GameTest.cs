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

	// What the program prints while the command runs.
	protected string Printed(string strLine)
	{
		TextWriter outOld = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			Do(strLine);
		}
		finally
		{
			Console.SetOut(outOld);
		}
		return output.ToString();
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
