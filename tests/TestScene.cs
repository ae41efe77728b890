using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Builds the start's scene in a fresh temporary data folder.</summary>
public static class TestScene
{
	public static ScenePlayer Build(string folder = null, int seed = 1)
	{
		folder ??= Path.Combine(Path.GetTempPath(), "lane-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		ScenePlayer player = new ScenePlayer(SceneBuilder.Build(folder, seed));
		UnityHost.RunFrame(SceneBuilder.FRAME);
		return player;
	}
}
