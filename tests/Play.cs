using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Drives the example's host as a user would: its scenes, its commands, its frames.
public static class Play
{
	public static string Dir;
	public static StringWriter Printed;

	public static void Start()
	{
		Dir = Path.Combine(Path.GetTempPath(), "carom-tests", Path.GetRandomFileName());
		Restart();
	}

	// As at a new launch on the same phone: what was saved is read again.
	public static void Restart()
	{
		Program.Start(Dir);
		Printed = new StringWriter();
		System.Console.SetOut(Printed);
	}

	// A game in the given mode, tutorial done, loaded as the menu's items load it; a saved level
	// makes it a game restored, which opens paused in modes 1 to 3: Resume closes that.
	public static void Game(int mode, int level = -1)
	{
		Start();
		PlayerPrefs.SetInt("tuto", 1);
		PlayerPrefs.SetInt("tuto1", 1);
		PlayerPrefs.SetInt("mode", mode);
		if (level >= 0) DataStore.Save("level" + mode, level);
		if (level >= 0) DataStore.Save("score" + mode, 0);
		Engine.LoadScene("frenchy");
		Do("wait 2.5");
		if (level >= 0 && mode > 0) Do("tap 0 -6", "wait 1");
	}

	public static void Do(params string[] commands)
	{
		foreach (string c in commands) Program.Command(c, Printed);
	}

	public static string Show()
	{
		var w = new StringWriter();
		Program.Command("show", w);
		return w.ToString();
	}

	public static GameObject Obj(string name) =>
		((GameObject[])Object.FindObjectsOfType(typeof(GameObject))).FirstOrDefault(g => g.name == name);

	public static string Text(string name) => Obj(name).GetComponent<TextMesh>().text;

	public static void NoErrors() => Assert.Empty(Engine.errors);
}
