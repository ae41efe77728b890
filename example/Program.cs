// The start: builds the game's scene (SceneBuilder) and runs its frames, reading one command a line
// from standard input and printing, after each, what the screen shows that changed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Drives a built scene as a player's touches and presses would.</summary>
public class ScenePlayer
{
	/// <summary>
	/// Maps each key Changes builds (a control's path, or "gui n") to the value it last printed;
	/// Changes both reads and updates it.
	/// </summary>
	readonly Dictionary<string, string> shown = new Dictionary<string, string>();
	public readonly GameScene scene;

	public ScenePlayer(GameScene scene)
	{
		this.scene = scene;
	}

	public void Frames(float seconds)
	{
		// The 1e-4 margin keeps a float sum that lands just short of seconds from running one
		// extra frame; zero or negative seconds runs no frame.
		for (float t = 0; t < seconds - 1e-4f; t += SceneBuilder.FRAME)
			UnityHost.RunFrame(SceneBuilder.FRAME);
	}

	void Touch(TouchPhase phase, Vector2 position)
	{
		// Each call sets a single touch for finger 0 and runs one frame, so the game sees every
		// phase in a frame of its own.
		Touch touch = new Touch();
		touch.fingerId = 0;
		touch.phase = phase;
		touch.position = position;
		UnityHost.SetTouches(touch);
		UnityHost.RunFrame(SceneBuilder.FRAME);
	}

	public void Swipe(Vector2 direction)
	{
		// Swipes start at the screen's centre and move 200 pixels along the direction; the Ended
		// touch stays where the Moved one went.
		Vector2 start = new Vector2(Screen.width / 2, Screen.height / 2);
		Touch(TouchPhase.Began, start);
		Touch(TouchPhase.Moved, start + direction * 200f);
		Touch(TouchPhase.Ended, start + direction * 200f);
		Release();
	}

	/// <summary>The finger is off the screen; one more frame lets the game act on the input.</summary>
	void Release()
	{
		UnityHost.SetTouches();
		UnityHost.RunFrame(SceneBuilder.FRAME);
	}

	public void Tap()
	{
		Vector2 start = new Vector2(Screen.width / 2, Screen.height / 2);
		Touch(TouchPhase.Began, start);
		Touch(TouchPhase.Ended, start);
		Release();
	}

	static string PathOf(Component c)
	{
		Transform parent = c.transform.parent;
		// Only one parent level is used, so two controls with equal names under equally named
		// parents share one key.
		return parent == null ? c.name : parent.name + "/" + c.name;
	}

	/// <summary>Finds an active control by its name, or by "parent/name".</summary>
	public T Find<T>(string name) where T : Component
	{
		// The first match in FindObjectsOfType's order is returned; a control can be asked for by
		// its bare name or by "parent/name".
		foreach (T control in UnityEngine.Object.FindObjectsOfType<T>())
			if (control.name == name || PathOf(control) == name)
				return control;
		return null;
	}

	/// <summary>Runs one command line; returns false for an unknown command.</summary>
	public bool Execute(string line)
	{
		// Empty entries are dropped, so repeated spaces don't matter; an empty or blank line
		// counts as a known command.
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return true;
		switch (words[0])
		{
			case "swipe":
				// The word's index picks the vector at the same position, so "up" (2) gives
				// Vector2.up; a missing or unknown word gives -1.
				int direction = words.Length < 2 ? -1 : Array.IndexOf(new[] { "left", "right", "up", "down" }, words[1]);
				if (direction < 0) return false;
				Swipe(new[] { Vector2.left, Vector2.right, Vector2.up, Vector2.down }[direction]);
				return true;
			case "tap":
				Tap();
				return true;
			case "wait":
				// Without a number, one second passes; the invariant culture reads "0.5" with a
				// dot whatever the machine's settings.
				Frames(words.Length > 1 ? float.Parse(words[1], CultureInfo.InvariantCulture) : 1f);
				return true;
			case "press":
				if (words.Length < 2) return false;
				Press(words[1]);
				// One frame after the click lets the game react before the changes are printed.
				UnityHost.RunFrame(SceneBuilder.FRAME);
				return true;
			case "slide":
				if (words.Length < 3) return false;
				Slider slider = Find<Slider>(words[1]);
				if (slider == null)
					Console.WriteLine("no slider " + words[1] + " on screen");
				else
					slider.value = float.Parse(words[2], CultureInfo.InvariantCulture);
				// A frame runs even when the slider is not found.
				UnityHost.RunFrame(SceneBuilder.FRAME);
				return true;
		}
		return false;
	}

	void Press(string name)
	{
		// Buttons are looked for before toggles; a disabled button ends the search, so a toggle of
		// the same name is not flipped.
		Button button = Find<Button>(name);
		if (button != null)
		{
			if (button.interactable)
				button.onClick.Invoke();
			else
				Console.WriteLine(name + " is not enabled");
			return;
		}
		Toggle toggle = Find<Toggle>(name);
		if (toggle != null)
			toggle.isOn = !toggle.isOn;
		else
			Console.WriteLine("no button " + name + " on screen");
	}

	/// <summary>The texts, sliders and GUI labels on screen that changed since the last call.</summary>
	public List<string> Changes()
	{
		List<string> lines = new List<string>();
		Dictionary<string, string> now = new Dictionary<string, string>();
		// Texts, sliders and toggles are read in that order; a later one with the same path
		// replaces the earlier value.
		foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
			now[PathOf(text)] = text.text;
		foreach (Slider slider in UnityEngine.Object.FindObjectsOfType<Slider>())
			now[PathOf(slider)] = slider.value.ToString("0.##", CultureInfo.InvariantCulture) + " of " + slider.maxValue.ToString("0.##", CultureInfo.InvariantCulture);
		foreach (Toggle toggle in UnityEngine.Object.FindObjectsOfType<Toggle>())
			now[PathOf(toggle)] = toggle.isOn ? "on" : "off";
		// GUI labels are keyed by their position, so a label moving to another index prints as a
		// change.
		int n = 0;
		foreach (string label in UnityHost.GuiLabels)
			now["gui " + n++] = label;
		// A text that went off screen is printed again when it comes back.
		foreach (string key in new List<string>(shown.Keys))
			if (!now.ContainsKey(key))
				shown.Remove(key);
		foreach (KeyValuePair<string, string> entry in now)
		{
			string old;
			// A key is printed when it is new or its value differs from the one printed last.
			if (!shown.TryGetValue(entry.Key, out old) || old != entry.Value)
				lines.Add(entry.Key + ": " + entry.Value);
			shown[entry.Key] = entry.Value;
		}
		return lines;
	}
}

public static class Program
{
	public static int Main(string[] args)
	{
		// The save folder comes from the first argument, else the environment variable, else
		// "save" in the working directory.
		string folder = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("LANERUNNER_DATA");
		if (string.IsNullOrEmpty(folder))
			folder = Path.Combine(Directory.GetCurrentDirectory(), "save");
		Directory.CreateDirectory(folder);

		ScenePlayer player = new ScenePlayer(SceneBuilder.Build(folder));
		// One frame before the first Print lets the start screen print in full, since every key is
		// still new.
		UnityHost.RunFrame(SceneBuilder.FRAME);
		Print(player);

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// Blank lines are skipped without an echo or a print of changes.
			if (line.Trim().Length == 0)
				continue;
			Console.WriteLine("> " + line.Trim());
			// After an unknown command the usage line is printed, and changes are still printed.
			if (!player.Execute(line))
				Console.WriteLine("commands: swipe left|right|up|down, tap, press <button>, slide <slider> <value>, wait <seconds>");
			Print(player);
		}
		return 0;
	}

	static void Print(ScenePlayer player)
	{
		foreach (string change in player.Changes())
			Console.WriteLine("  " + change);
	}
}
