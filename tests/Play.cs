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
		Program.Start(Dir);
		Printed = new StringWriter();
		System.Console.SetOut(Printed);
	}

	// Quits, then launches again on the same phone: what was saved is read again.
	public static void Restart()
	{
		Engine.Quit();
		Program.Start(Dir);
	}

	// A launch after the tutorial, with no game saved: a tap on the title opens the menu.
	public static void Menu()
	{
		Start();
		PlayerPrefs.SetInt("tuto", 1);
		Do("tap 0 0", "wait 2");
	}

	// A game in the given mode, tutorial done, loaded as the menu's items load it; a saved level
	// makes it a game restored, which opens paused in modes 1 to 3: Resume closes that.
	public static void Game(int mode, int level = -1, System.Action saved = null)
	{
		Start();
		Do("wait 0.1");
		saved?.Invoke();
		PlayerPrefs.SetInt("tuto", 1);
		PlayerPrefs.SetInt("tuto1", 1);
		PlayerPrefs.SetInt("mode", mode);
		if (level >= 0) DataStore.Save("level" + mode, level);
		if (level >= 0) DataStore.Save("score" + mode, 0);
		Engine.LoadScene("frenchy");
		Do("wait 2.5");
		if (level >= 0 && mode > 0) Do("tap 0 -6", "wait 1");
	}

	// A finger put down at from (or already there) and moved to to, not lifted yet.
	public static void Hold(float x1, float y1, float x2, float y2, bool down = true)
	{
		if (down) Input.SetPointer(Camera.main.WorldToScreenPoint(new Vector3(x1, y1)), TouchPhase.Began);
		if (down) Engine.Frame();
		for (int i = 1; i <= 30; i++)
		{
			Input.SetPointer(Camera.main.WorldToScreenPoint(new Vector3(x1 + (x2 - x1) * i / 30, y1 + (y2 - y1) * i / 30)), TouchPhase.Moved);
			Engine.Frame();
		}
	}

	public static void Release()
	{
		Input.SetPointer(Input.touches[0].position, TouchPhase.Ended);
		Engine.Frame();
		Engine.Frame();
	}

	// Runs frames until the condition holds, for at most the given seconds.
	public static bool Until(System.Func<bool> condition, float seconds = 10)
	{
		for (int i = 0; i < seconds * 60; i++)
		{
			if (condition()) return true;
			Engine.Frame();
		}
		return condition();
	}

	// Puts the balls at rest where neither the border nor the centre piece reaches them, the red
	// and orange ones just ahead of the white, so that a shot upward touches both.
	public static void SetUpCarom()
	{
		Vector3 red = new Vector3(1, 1.2f, 0), orange = new Vector3(-1, 1.2f, 0);
		var spots = from y in new[] { -3f, -9, 5, -6, 2, 9, -12 } from x in new[] { 0f, -5, 5, -8, 8 } select new Vector3(x, y);
		ScoreAct.diff.scBlanche.transform.position = spots.First(p =>
			new[] { p, p + red, p + orange }.All(b => !Physics2D.OverlapCircle(b, 1, 1 << 8)));
		Transform white = ScoreAct.diff.scBlanche.transform;
		ScoreAct.diff.scRouge.transform.position = white.position + red;
		ScoreAct.diff.scOrange.transform.position = white.position + orange;
		foreach (BilleAct ball in new[] { ScoreAct.diff.scBlanche, ScoreAct.diff.scRouge, ScoreAct.diff.scOrange })
			ball.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
	}

	// A shot that touches neither the red nor the orange ball, taken out of play meanwhile.
	public static void Miss()
	{
		GameObject rouge = ScoreAct.diff.scRouge.gameObject, orange = ScoreAct.diff.scOrange.gameObject;
		rouge.SetActive(false);
		orange.SetActive(false);
		Do("drag 0 0 8 0");
		Until(() => ScoreAct.diff.isReadytorun || ScoreAct.diff.isFinished, 8);
		rouge.SetActive(true);
		orange.SetActive(true);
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
