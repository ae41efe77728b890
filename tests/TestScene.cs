using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Builds the start's scene in a fresh temporary data folder, as a new start of the game.</summary>
public static class TestScene
{
	/// <summary>Errors and exceptions the game logged since the last Build.</summary>
	public static readonly List<string> Errors = new List<string>();
	public static readonly List<string> Logs = new List<string>();

	static TestScene()
	{
		UnityHost.LogMessage += (type, message) =>
		{
			Logs.Add(message);
			if (type == LogType.Error || type == LogType.Exception)
				Errors.Add(message);
		};
	}

	public static string NewFolder()
	{
		string folder = Path.Combine(Path.GetTempPath(), "lane-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		return folder;
	}

	/// <summary>A new process would start with the game's statics cleared.</summary>
	public static ScenePlayer Build(string folder = null, int seed = 1)
	{
		PlayerDataHelper.instance = null;
		typeof(UIAchievementCompleted).GetField("active", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		((System.Collections.IList)typeof(UIBoosterItem).GetField("boosterItems", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		Errors.Clear();
		Logs.Clear();
		ScenePlayer player = new ScenePlayer(SceneBuilder.Build(folder ?? NewFolder(), seed));
		UnityHost.RunFrame(SceneBuilder.FRAME);
		return player;
	}

	/// <summary>Presses Play and runs until the tutorial is behind (it is saved as done).</summary>
	public static ScenePlayer Playing(int seed = 1)
	{
		ScenePlayer player = Build(null, seed);
		PlayerDataHelper.instance.TutorialDone = true;
		player.Execute("press Play");
		return player;
	}
}
