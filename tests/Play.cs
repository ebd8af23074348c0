// What every test shares: a fresh engine, game and stand-ins, frames run by time, and the first scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
	static readonly Dictionary<FieldInfo, object> initial = new Dictionary<FieldInfo, object>();
	static readonly Dictionary<object, DictionaryEntry[]> contents = new Dictionary<object, DictionaryEntry[]>();
	static readonly Assembly[] assemblies = { typeof(GameManager).Assembly, typeof(Host).Assembly };

	static Play()
	{
		string dir = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, "Game.sln")))
			dir = Path.GetDirectoryName(dir);
		Host.ProjectFolder = dir;
		Directory.SetCurrentDirectory(dir);
		foreach (FieldInfo f in StaticFields())
		{
			object value = initial[f] = f.GetValue(null);
			if (value is IList list && !list.IsFixedSize)
				contents[value] = list.Cast<object>().Select(o => new DictionaryEntry(o, null)).ToArray();
			else if (value is IDictionary dict)
				contents[value] = dict.Cast<DictionaryEntry>().ToArray();
		}
	}

	static IEnumerable<FieldInfo> StaticFields()
	{
		foreach (Type t in assemblies.SelectMany(a => a.GetTypes()).Where(t => !t.IsGenericTypeDefinition))
		{
			try { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle); } catch (TypeInitializationException) { }
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral)
					yield return f;
		}
	}

	/// <summary>A new engine, game and stand-ins: statics back to their first values, emptied collections, new saves folder.</summary>
	public static string Fresh()
	{
		string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		Host.Reset(data);
		foreach (var pair in initial)
		{
			if (!pair.Key.IsInitOnly) pair.Key.SetValue(null, pair.Value);
			if (!contents.TryGetValue(pair.Value ?? "", out DictionaryEntry[] items))
				continue;
			if (pair.Value is IList list)
			{
				list.Clear();
				foreach (DictionaryEntry e in items) list.Add(e.Key);
			}
			else if (pair.Value is IDictionary dict)
			{
				dict.Clear();
				foreach (DictionaryEntry e in items) dict[e.Key] = e.Value;
			}
		}
		Host.Reset(data);
		Time.timeScale = 1f;
		return data;
	}

	public static void Frames(int count, float dt = 1f / 60f)
	{
		for (int i = 0; i < count; i++)
			Host.Step(dt);
	}

	public static void Seconds(float seconds) => Frames((int)Math.Ceiling(seconds * 60f));

	/// <summary>Runs frames until the condition holds; fails after the given seconds.</summary>
	public static void Until(Func<bool> condition, float seconds = 10f)
	{
		for (int i = 0; i < seconds * 60f && !condition(); i++)
			Host.Step(1f / 60f);
		Assert.True(condition(), "condition not reached in " + seconds + " s");
	}

	/// <summary>The game started as the first scene starts it, up to the request for the main menu.</summary>
	public static GameObject Start()
	{
		Host.SetActiveScene(MainFile.Instance.initScene);
		GameObject gm = FirstScene.LayOut();
		Until(() => SceneManager.GetActiveScene().name == MainFile.Instance.mainMenuScene);
		return gm;
	}
}
