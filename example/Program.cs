// The engine's host part: starts the title scene, then reads commands from standard input, one a
// line, in world units (see README.md).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		int data = Array.IndexOf(args, "--data");
		Start(data >= 0 ? args[data + 1] : Path.Combine(Path.GetTempPath(), "carom"));
		string line;
		while ((line = Console.ReadLine()) != null)
			if (!Command(line, Console.Out)) return;
		Engine.Quit();
	}

	public static void Start(string persistentDataPath)
	{
		Engine.Reset(persistentDataPath);
		Scenes.Register();
		Engine.LoadScene("title");
	}

	/// <summary>Runs one command; false after quit.</summary>
	public static bool Command(string line, TextWriter output)
	{
		string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
		switch (w.Length == 0 ? "" : w[0])
		{
			case "tap": Drag(new Vector2(F(1), F(2)), new Vector2(F(1), F(2)), 1); break;
			case "drag": Drag(new Vector2(F(1), F(2)), new Vector2(F(3), F(4)), 30); break;
			case "wait": Engine.Run(F(1)); break;
			case "key": Input.ReleaseKey(Enum.Parse<KeyCode>(w[1], true)); Engine.Frame(); break;
			case "orient": Input.deviceOrientation = Enum.Parse<DeviceOrientation>(w[1], true); break;
			case "show": Show(output); break;
			// Nothing in the game starts its demo but this pref, which ControllerAct reads as a game starts.
			case "demo": PlayerPrefs.SetInt("automode", 1); break;
			case "quit": Engine.Quit(); return false;
			case "": break;
			default: output.WriteLine("unknown command: " + line); break;
		}
		return true;
	}

	// A finger put down at from, moved to to over the given frames, then lifted.
	static void Drag(Vector2 from, Vector2 to, int frames)
	{
		Vector2 Screen(Vector2 world) => Camera.main.WorldToScreenPoint(world);
		Input.SetPointer(Screen(from), TouchPhase.Began);
		Engine.Frame();
		for (int i = 1; i <= frames; i++)
		{
			Input.SetPointer(Screen(from + (to - from) * (i / (float)frames)), i == frames ? TouchPhase.Ended : TouchPhase.Moved);
			Engine.Frame();
		}
		Engine.Frame();
	}

	static void Show(TextWriter output)
	{
		output.WriteLine("scene " + Application.loadedLevelName);
		foreach (GameObject go in ((GameObject[])UnityEngine.Object.FindObjectsOfType(typeof(GameObject))))
		{
			Renderer r = go.GetComponent<Renderer>();
			if (r == null || !r.enabled) continue;
			TextMesh text = go.GetComponent<TextMesh>();
			Vector3 p = go.transform.position;
			output.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} ({1:0.0}, {2:0.0}){3}", go.name, p.x, p.y,
				text != null && text.text != "" ? " \"" + text.text.Replace("\n", " ") + "\"" : ""));
		}
	}
}
