/*
 * End-to-end tests that start the game from a scene, or in a chosen mode and table, through the
 * Play helpers. They drive it with command strings such as "tap x y", "drag x1 y1 x2 y2", "wait
 * seconds", "key R" and "demo". They then check scene names, the text of named objects, the game's
 * objects reached through their static diff fields, PlayerPrefs and DataStore values, and what the
 * game printed. A diff field points to a new object after a scene reload, so tests read it again
 * rather than keep an old one. Each test ends with Play.NoErrors.
 */
using System.IO;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using Xunit;

// One test a job of the design, through the example's scenes and commands.
public class JobTests
{
	static Vector3 Velocity(BilleAct ball) => ball.GetComponent<Rigidbody2D>().velocity;

	// Mode 1 down to its last slot and no ball, then a shot that touches nothing.
	static void GameOverInMode1(string settle = "wait 1.5")
	{
		// Zero balls and one slot are saved for mode 1 before the game loads, so the single missed
		// shot below ends the game at once.
		Play.Game(1, 4, () => { DataStore.Save("billes1", 0); DataStore.Save("slots1", 1); });
		Play.Miss();
		Assert.True(ScoreAct.diff.isFinished);
		// A caller passes "wait 0" to act while the end of the game is still running.
		Play.Do(settle);
	}

	[Fact]
	public void TitleFadesThenOpensTheTutorialThenTheMenu()
	{
		Play.Start();
		Color target = ((TitleAct)Object.FindObjectsOfType(typeof(TitleAct))[0]).tarcol;
		// After 15.9 s the title still shows and its background has reached the fade target in
		// green to within 0.01; 1.5 s more loads the game with mode 0 and the tutorial text on.
		Play.Do("wait 15.9");
		Assert.Equal("title", Application.loadedLevelName);
		Assert.True(Mathf.Abs(Camera.main.backgroundColor.g - target.g) < 0.01f);
		Play.Do("wait 1.5");
		Assert.Equal("frenchy", Application.loadedLevelName);
		Assert.Equal(0, PlayerPrefs.GetInt("mode"));
		Assert.True(Play.Obj("tutotext").activeSelf);

		// With the saved mode removed and the engine restarted, a tap on the title leads to the
		// menu within 1.2 s.
		PlayerPrefs.DeleteKey("mode");
		Play.Restart();
		Play.Do("tap 0 0", "wait 1.2");
		Assert.Equal("menu", Application.loadedLevelName);
		Play.NoErrors();
	}

	[Fact]
	public void MenuSlidesInAndAnItemStartsItsModeAfresh()
	{
		Play.Start();
		PlayerPrefs.SetInt("tuto", 1);
		Play.Do("tap 0 0");
		Assert.True(Play.Until(() => Application.loadedLevelName == "menu", 2));
		// One frame after the menu loads, item1 is still off to the right (x above 16); 1.5 s
		// later it rests at (0, 4, -1), so the items slide in.
		Engine.Frame();
		Assert.True(Play.Obj("item1").transform.position.x > 16);
		Play.Do("wait 1.5");
		Assert.Equal(new Vector3(0, 4, -1), Play.Obj("item1").transform.position);
		Assert.Equal(new[] { "Journey", "Slots", "Insane", "Score" }, Enumerable.Range(0, 4).Select(i => Play.Text("item" + i)));
		Assert.Equal("Carom", Play.Text("menutitle"));
		// A tap between two items starts nothing.
		Play.Do("tap 0 8", "wait 2");
		Assert.Equal("menu", Application.loadedLevelName);

		// Saved mode 1 progress (score 99, level 30) does not carry over: the tapped item starts
		// table 1 with score 0 and three slots.
		DataStore.Save("score1", 99);
		DataStore.Save("level1", 30);
		Play.Do("tap 0 4", "wait 2");
		Assert.Equal("frenchy", Application.loadedLevelName);
		Assert.Equal(1, ScoreAct.diff.mode);
		Assert.Equal(1, ScoreAct.diff.id);
		Assert.Equal("0", Play.Text("score"));
		Assert.Equal(3, ScoreAct.diff.nbSlots);
		Play.NoErrors();
	}

	[Fact]
	public void OptionsOpenTheSettingsThenTheRulesAndCreditsPages()
	{
		Play.Menu();
		// The point (13, 26) opens the options, and each later tap on a page link replaces the
		// current page: settings, then rules, then credits.
		Play.Do("tap 13 26", "wait 1");
		Assert.Equal("Settings", Play.Text("settingtitle"));
		Assert.True(Play.Obj("rating").activeSelf && TouchAct.diff.isOptionOnly);
		Assert.False(Play.Obj("share").GetComponent<Renderer>().enabled);

		Play.Do("tap 0 4", "wait 1");
		Assert.Equal("Rules", Play.Text("settingtitle"));
		Assert.Equal("Score as many caroms as you can, table after table.", Play.Text("ruletext3"));
		Assert.Null(Play.Obj("rulesbut"));

		Play.Do("tap 13 26", "wait 1", "tap 0 -2", "wait 1");
		Assert.Equal("Credits", Play.Text("settingtitle"));
		Assert.StartsWith("A carom game.", Play.Text("creditstext"));
		Assert.Null(Play.Obj("ruletext3"));

		// Two taps on (13, 26) go back from the credits to the settings and then close the
		// options, which restores the share button and normal input.
		Play.Do("tap 13 26", "wait 1", "tap 13 26", "wait 1");
		Assert.Null(Play.Obj("settingtitle"));
		Assert.False(TouchAct.diff.isOptionOnly);
		Assert.True(Play.Obj("share").GetComponent<Renderer>().enabled);
		Play.NoErrors();
	}

	[Fact]
	public void SoundSwitchesFlipAreSavedAndRebuildTheMusicBox()
	{
		Play.Menu();
		Play.Do("tap 13 26", "wait 1");
		JukeBox first = JukeBox.diff;
		// The sfx switch saves -1, turns its back red and replaces the jukebox; the old one then
		// tests false, as a destroyed Unity object does.
		Play.Do("tap -6 -10", "wait 1");
		Assert.Equal(-1, PlayerPrefs.GetInt("sfx"));
		Assert.True(JukeBox.diff && JukeBox.diff != first && !first);
		Assert.Equal(new Color(0.7f, 0.2f, 0.2f), Play.Obj("sfxoffback").GetComponent<SpriteRenderer>().color);
		JukeBox second = JukeBox.diff;
		Play.Do("tap 6 -10", "wait 1");
		Assert.Equal(-1, PlayerPrefs.GetInt("music"));
		Assert.True(JukeBox.diff && JukeBox.diff != second);

		// Both switches keep -1 across an engine restart.
		Play.Restart();
		Assert.Equal(-1, PlayerPrefs.GetInt("music"));
		Assert.Equal(-1, PlayerPrefs.GetInt("sfx"));
		Play.NoErrors();
	}

	[Fact]
	public void DragAimsWithPredictionReleaseShootsPullingBackCancelsTapCurves()
	{
		Play.Game(0, 20);
		BilleAct white = ScoreAct.diff.scBlanche;
		// The red ball sits just right of the straight line up from the white ball, so the aim
		// prediction can place an impact near y = 0.
		white.transform.position = new Vector3(0, -8, 0);
		ScoreAct.diff.scRouge.transform.position = new Vector3(1, 0, 0);

		// The shorter hold, once released, leaves the white ball still; the longer one shows the
		// head0 marker and a predicted impact, then shoots straight up at more than 100 units per
		// second.
		Play.Hold(0, 0, 0, -2);
		Play.Release();
		Assert.Equal(Vector3.zero, Velocity(white));

		Play.Hold(0, 0, 0, -8);
		Assert.Contains("head0", Play.Show());
		Assert.True(Play.Obj("impact1").GetComponent<Renderer>().enabled);
		Assert.True(Mathf.Abs(Play.Obj("impact1").transform.position.y) < 1);
		Play.Release();
		Assert.True(white.isRunning && Velocity(white).y > 100 && Velocity(white).x == 0);
		Assert.DoesNotContain("head0", Play.Show());

		// A tap while the ball runs turns on its first trail, the sign that the shot curves.
		Play.Do("tap 8 -8");
		Assert.True(white.traine[0].enabled);

		// The tutorial table places the balls as the drag begins: the tap still curves the shot.
		Play.Start();
		// The 0.05 s wait puts the tap just after the drag's release.
		Play.Do("wait 1", "tap 0 0", "wait 2", "drag 0 0 -1 -8", "wait 0.05", "tap 6 -10");
		Assert.True(ScoreAct.diff.scBlanche.traine[0].enabled);
		Play.NoErrors();
	}

	[Fact]
	public void CaromScoresAndSavesTheLevelAMissCostsABallInMode1()
	{
		Play.Game(3, 5);
		// With the balls set for a carom, the shot scores 70, moves table 5 on to 6 and saves 6 as
		// the mode 3 level.
		Play.SetUpCarom();
		Play.Do("drag 0 0 0 -8", "wait 1");
		Assert.Equal("70", Play.Text("score"));
		Assert.Equal(6, ScoreAct.diff.id);
		Assert.Equal(6, DataStore.Load<int>("level3"));

		// A miss on the border beside the orange ball, then a shot that touches the red one alone.
		Play.Game(0, 20);
		BilleAct white = ScoreAct.diff.scBlanche;
		// The cast goes straight down from the centre on layer 8 and stops where a circle of
		// radius 0.8 first touches the border; its centroid is that circle's centre, and one unit
		// above it is clear of the border.
		white.transform.position = (Vector3)Physics2D.CircleCast(Vector2.zero, 0.8f, new Vector2(0, -1), 100, 1 << 8).centroid + Vector3.up;
		ScoreAct.diff.scOrange.transform.position = white.transform.position + new Vector3(3, 1, 0);
		ScoreAct.diff.scRouge.transform.position = new Vector3(0, 15, 0);
		white.Run(new Vector3(0, -30, 0));
		// Each shot must leave the game ready to run again within 8 s, and neither the miss nor
		// the red-only touch moves table 20 on.
		Assert.True(Play.Until(() => ScoreAct.diff.isReadytorun, 8));
		ScoreAct.diff.scRouge.transform.position = white.transform.position + new Vector3(1, 1.2f, 0);
		white.Run(new Vector3(0, 30, 0));
		Assert.True(Play.Until(() => ScoreAct.diff.isReadytorun, 8));
		Assert.Equal(20, ScoreAct.diff.id);

		Play.Game(1);
		// Mode 1 starts with two balls; a miss costs one and leaves only the first of the three
		// slot animators on.
		Assert.Equal(2, ScoreAct.diff.nbBille);
		Play.Miss();
		Assert.Equal(1, ScoreAct.diff.nbBille);
		Assert.Equal(new[] { true, false, false }, Play.Obj("slots").transform.Cast<Transform>().Select(s => s.GetComponent<Animator>().GetBool("on")));
		Play.NoErrors();
	}

	[Fact]
	public void TableTakesItsCityMorphsFromTheLastWobblesAndDeformes()
	{
		Play.Game(0, 6);
		var table = Play.Obj("table").GetComponent<PolygonCollider2D>();
		Assert.Equal("Brest", Play.Text("city"));
		Assert.Equal("#6", Play.Text("counter"));
		var sequences = DataStore.LoadFromFile<System.Collections.Generic.List<Sequence>>("sequences");
		// The cloth colour of table 6 matches the second saved sequence's table colour to three
		// decimals.
		Assert.Equal(sequences[1].colTable.g, Play.Obj("tapis").GetComponent<Renderer>().material.color.g, 3);

		Vector2[] before = table.points;
		// Stopping the run starts the move to the next table: the collider points change during
		// the morph and again by its end, and the city becomes Albi.
		ScoreAct.diff.StopRun();
		Play.Do("wait 0.4");
		Vector2[] during = table.points;
		Play.Do("wait 1.5");
		Vector2[] after = table.points;
		Assert.NotEqual(before, during);
		Assert.NotEqual(after, during);
		Assert.Equal("Albi", Play.Text("city"));

		Mesh mesh = Play.Obj("table").GetComponent<MeshFilter>().sharedMesh;
		Vector3[] still = mesh.vertices;
		// A fast shot makes the drawn mesh wobble while the collider points stay as they were; the
		// Until result is then asserted on its own line.
		ScoreAct.diff.scBlanche.transform.position = Vector3.zero;
		ScoreAct.diff.scBlanche.Run(new Vector3(0, -60, 0));
		Play.Until(() => Play.Obj("table").GetComponent<MeshFilter>().sharedMesh.vertices.SequenceEqual(still) == false, 2);
		Assert.False(Play.Obj("table").GetComponent<MeshFilter>().sharedMesh.vertices.SequenceEqual(still));
		Assert.Equal(after, table.points);

		int downs = 0;
		// Deforme changes the collider points but keeps the target form and raises no OnTableDown.
		TableGenerator.diff.OnTableDown += () => downs++;
		Schematic form = TableGenerator.diff.destforme;
		TableGenerator.diff.Deforme(0.2f, 0.3f, 0.2f);
		Play.Do("wait 1.5");
		Assert.NotEqual(after, table.points);
		Assert.Equal(form, TableGenerator.diff.destforme);
		Assert.Equal(0, downs);

		// A table made at once still wobbles.
		Assert.True(Play.Until(() => ScoreAct.diff.isReadytorun, 8));
		TableGenerator.diff.NewTable(9, true, true);
		// The mesh is read after the new table is made, so the wobble is measured against that
		// table.
		still = Play.Obj("table").GetComponent<MeshFilter>().sharedMesh.vertices;
		ScoreAct.diff.scBlanche.transform.position = Vector3.zero;
		ScoreAct.diff.scBlanche.Run(new Vector3(0, -60, 0));
		Assert.True(Play.Until(() => Play.Obj("table").GetComponent<MeshFilter>().sharedMesh.vertices.SequenceEqual(still) == false, 2));
		Play.NoErrors();
	}

	[Fact]
	public void SpecialTablesOfTheJourneyOpenAndClose()
	{
		Play.Game(0, 4);
		// Table 4 of the journey uses the gaps form and makes scTop's collider a trigger.
		Assert.Equal(Schematic.gaps, TableGenerator.diff.destforme);
		Assert.True(ScoreAct.diff.scTop.GetComponent<Collider2D>().isTrigger);

		Play.Game(0, 109);
		Assert.Equal("Isaura", Play.Text("city"));
		// On Isaura the red ball shows at 0.6 of its 2.8125 scale until the run stops.
		Assert.Equal(2.8125f * 0.6f, ScoreAct.diff.scRouge.transform.localScale.x, 3);
		ScoreAct.diff.StopRun();
		Assert.Equal(2.8125f, ScoreAct.diff.scRouge.transform.localScale.x, 3);

		Play.Game(0, 43);
		Assert.True(ScoreAct.diff.scRouge.GetComponent<SpringJoint2D>().enabled);

		Play.Game(0, 19);
		Play.Hold(0, 0, 0, -8);
		Assert.Contains("head2", Play.Show());
		Play.Release();

		// Each table below checks one trait: Tamara places the red ball at (0, 2), 137 adds a blue
		// ball, 79 sets the white ball's drag to 0, 29 sets the orange ball moving, and 271 gives
		// the border the table colour.
		Play.Game(0, 199);
		Assert.Equal("Tamara", Play.Text("city"));
		Assert.Equal(new Vector3(0, 2, 0), ScoreAct.diff.scRouge.transform.position);

		Play.Game(0, 137);
		Assert.True(Play.Obj("bleu"));

		Play.Game(0, 79);
		Assert.Equal(0, ScoreAct.diff.scBlanche.GetComponent<Rigidbody2D>().drag);

		Play.Game(0, 29);
		Assert.NotEqual(Vector3.zero, Velocity(ScoreAct.diff.scOrange));

		Play.Game(0, 271);
		Assert.Equal(TableGenerator.diff.sequence.colTable, TableGenerator.diff.sequence.colBord);

		Play.Game(0, 2763);
		Assert.Equal("The End", Play.Text("city"));
		Assert.Null(Play.Obj("rouge"));
		// Its fifth change makes a gaps table: a ball out through the gap on the right wraps round.
		Play.Do("wait 14");
		// Scans x = 15 for y from -28 to 28 and takes the first point where a circle of radius 1
		// touches nothing on layer 8, which is the gap (First throws if none is free); sent right
		// at 8, the ball must come out on the left side.
		ScoreAct.diff.scBlanche.transform.position = Enumerable.Range(-28, 57).Select(y => new Vector3(15, y)).First(p => !Physics2D.OverlapCircle(p, 1, 1 << 8));
		ScoreAct.diff.scBlanche.GetComponent<Rigidbody2D>().velocity = new Vector2(8, 0);
		Assert.True(Play.Until(() => Play.Obj("rouge") && Play.Obj("orange"), 2));
		Assert.True(ScoreAct.diff.scBlanche.transform.position.x < 0);

		Play.Game(0, 61);
		Assert.Equal("Beersheba", Play.Text("city"));
		Play.Game(0, 1);
		// Table 1 of the journey uses the deform form.
		Assert.Equal(Schematic.deform, TableGenerator.diff.destforme);
		Play.NoErrors();
	}

	[Fact]
	public void ModesScoreEachTheirWay()
	{
		// 1: slots; a full row turns ultra.
		Play.Game(1, 4, () => { DataStore.Save("billes1", 2); DataStore.Save("slots1", 3); });
		Play.SetUpCarom();
		Play.Do("drag 0 0 0 -8", "wait 1");
		Assert.Equal(3, ScoreAct.diff.nbBille);
		Assert.Equal("ULTRA", Play.Text("plus"));
		Assert.Equal("7", Play.Text("score"));

		// 2: insane counts down as the tables fall by themselves.
		Play.Game(2);
		// In mode 2 the counter reaches 98 within 8 s with no input, and with one insane left the
		// game finishes.
		Assert.True(Play.Until(() => Play.Text("counter") == "98", 8));
		ScoreAct.diff.nbInsane = 1;
		Assert.True(Play.Until(() => ScoreAct.diff.isFinished, 8));

		// 0: the journey hides the score and shows the city.
		Play.Game(0, 7);
		Assert.Null(Play.Obj("score"));
		Assert.Equal("Albi", Play.Text("city"));
		Play.NoErrors();
	}

	[Fact]
	public void TapOnTheScorePausesAndResumeCloses()
	{
		Play.Game(3);
		// The point (-15.9, 29) hits the score, which pauses the game: resume shows, retry does
		// not, and input goes to the UI only; (0, -6) is resume.
		Play.Do("tap -15.9 29", "wait 1");
		Assert.True(Play.Obj("resume") && !Play.Obj("retry"));
		Assert.True(TouchAct.diff.isUIOnly);
		Play.Do("tap 0 -6", "wait 1.5");
		Assert.Null(Play.Obj("endscreen"));
		Assert.False(TouchAct.diff.isUIOnly);

		// The same tween to open and close: the open leaves the screen up.
		Play.Game(3);
		ScoreAct.diff.endScreen.transform.FindChild("pausetitle").GetComponent<AutoText>().closeTween = Tweens.smooth;
		Play.Do("tap -15.9 29", "wait 1.5");
		Assert.True(Play.Obj("resume"));
		Play.NoErrors();
	}

	[Fact]
	public void GameOverShowsTheEndScreenThenRetryOrMainMenu()
	{
		GameOverInMode1();
		// The end screen names the Slots mode, counts 4 tables, colours the score by mode 1's
		// colour and sets isOver; Retry at (0, -6) starts mode 1 again.
		Assert.True(Play.Obj("retry") && !Play.Obj("resume"));
		Assert.Equal("Slots", Play.Text("mode"));
		Assert.Equal("4", Play.Text("endtables"));
		Assert.Equal(Play.Obj("endscreen").GetComponent<EndScreen>().modeColor[1], Play.Obj("endscore").GetComponent<TextMesh>().color);
		Assert.True(Play.Obj("gameover").GetComponent<Animator>().GetBool("isOver"));
		Play.Do("tap 0 -6", "wait 2");
		Assert.Equal(1, ScoreAct.diff.mode);
		Assert.False(ScoreAct.diff.isFinished);

		// A Retry whose spin second holds a tick of the game's Saving loop, which ran on after the end.
		GameOverInMode1("wait 0");
		// Waits for the Saving loop to write level1; Retry after 9 s must still not bring up a
		// pause screen.
		Play.Until(() => PlayerPrefs.HasKey("level1"));
		Play.Do("wait 9", "tap 0 -6", "wait 2");
		Assert.Null(Play.Obj("resume"));

		GameOverInMode1();
		// (0, -14) on the end screen is the main menu button.
		Play.Do("tap 0 -14", "wait 2");
		Assert.Equal("menu", Application.loadedLevelName);
		Play.NoErrors();
	}

	[Fact]
	public void GameSurvivesARestart()
	{
		Play.Game(0, 20);
		Play.SetUpCarom();
		Play.Do("drag 0 0 0 -8", "wait 2");
		Vector3 white = ScoreAct.diff.scBlanche.transform.position;
		Play.Restart();
		Play.Do("tap 0 0", "wait 2");
		Assert.Equal(0, ScoreAct.diff.mode);
		Assert.Equal(21, ScoreAct.diff.id);
		Assert.Equal("70", ScoreAct.diff.scoreTxt.text);
		Assert.True((white - ScoreAct.diff.scBlanche.transform.position).magnitude < 0.5f);
		Assert.True(DataStore.Load<float>("dist") > 0);
		Play.NoErrors();
	}

	[Fact]
	public void AchievementsAndBoardsReachTheSignInService()
	{
		// Clearing the recorded achievements lets the check see only this test's reports; reaching
		// table 3 reports ach_city_3 at 100.
		PlayGamesPlatform.Instance.achievements.Clear();
		Play.Game(0, 3);
		Assert.Equal(100, PlayGamesPlatform.Instance.achievements["ach_city_3"]);
		GameOverInMode1();
		// (-10, -14) on the end screen reports the score of 0 to board_slots, which shows in the
		// printed output.
		Play.Do("tap -10 -14", "wait 1");
		Assert.Contains("Leaderboard board_slots: 0", Play.Printed.ToString());
		Play.NoErrors();
	}

	[Fact]
	public void ShareSendsTheTemplateWithAScreenshotInGameAndTheFixedTextElsewhere()
	{
		GameOverInMode1();
		// (16.875, 0) is the share button; in game its printed text carries the score and the path
		// of a PNG that must exist.
		Play.Do("tap 16.875 0", "wait 1");
		string printed = Play.Printed.ToString();
		Assert.Contains("text=I scored 0 in Slots! #MagicShot http://play.google.com", printed);
		string png = printed.Split("stream=file://")[1].Split('\n')[0].Trim();
		Assert.True(File.Exists(png));
		Assert.Contains("type=image/png", printed);
		Assert.True(Play.Obj("endscreen"));

		Play.Menu();
		Play.Do("tap 16.875 0", "wait 1");
		// Outside a game the text is fixed and the stream empty; carriage returns are removed so
		// the check holds on any line ending.
		Assert.Contains("text=I play #MagicShot ! via @MagicShotScore http://play.google.com/store/apps/details?id=com.Fentafen.Billard stream=\n", Play.Printed.ToString().Replace("\r", ""));
		Play.NoErrors();
	}

	[Fact]
	public void RateButtonOpensTheRatingPage()
	{
		Play.Menu();
		Play.Do("tap 13 26", "wait 1", "tap 0 10", "wait 1");
		Assert.Contains("Rating page opened", Play.Printed.ToString());
		Play.NoErrors();
	}

	[Fact]
	public void JukeboxMixesItsLoopsFollowsTheMenusAndTheInsaneMode()
	{
		Play.Game(3);
		Assert.Equal(3, JukeBox.diff.mode);
		Play.Do("wait 3");
		Assert.True(JukeBox.diff.GetComponent<AudioSource>().isPlaying);
		Play.Do("tap -15.9 29", "wait 1");
		// Paused, the master mix gives its full weight to loop 2 and plays openm; resuming plays
		// closem.
		Assert.Equal(new float[] { 0, 0, 1, 0, 0 }, JukeBox.diff.MasterMix.weights);
		Assert.Equal("openm", JukeBox.diff.External.clip.name);
		Play.Do("tap 0 -6", "wait 1");
		Assert.Equal("closem", JukeBox.diff.External.clip.name);

		Play.Game(2);
		Assert.Equal(2, JukeBox.diff.mode);
		// A huge insane count keeps mode 2 from finishing during the waits: channel 2 has a clip
		// after 75 s, but channel 3 only after 15 s more.
		ScoreAct.diff.nbInsane = 100000;
		Play.Do("wait 75");
		Assert.NotNull(JukeBox.diff.Channels[2].clip);
		Assert.Null(JukeBox.diff.Channels[3].clip);
		Play.Do("wait 15");
		Assert.NotNull(JukeBox.diff.Channels[3].clip);

		// A box whose first channel has no clip goes on mixing.
		Play.Game(3);
		JukeBox box = Resources.Load<GameObject>("system/jukebox3").GetComponent<JukeBox>();
		// The loaded prefab's JukeBox gets an empty first channel with odds 1 before SetSound
		// builds a new box.
		box.Channel1 = new AudioClip[0];
		box.channel1Odd = 1;
		TouchAct.diff.SetSound();
		// The waits run on a background thread joined for up to 30 s, so a mixing loop that never
		// ends fails the test instead of hanging it.
		var mixing = new System.Threading.Thread(() => Play.Do("wait 3")) { IsBackground = true };
		mixing.Start();
		Assert.True(mixing.Join(30000));
		Assert.True(JukeBox.diff.GetComponent<AudioSource>().isPlaying);
		Play.NoErrors();
	}

	[Fact]
	public void InputReachesTappablesThroughLayersAndTheMouse()
	{
		// With support saved as 0 the input is the mouse, and a drag still shoots.
		Play.Game(3, -1, () => PlayerPrefs.SetInt("support", 0));
		Assert.Equal(TouchAct.support.mouse, TouchAct.diff.curSupport);
		Play.Do("drag 0 0 0 -8");
		Assert.True(Velocity(ScoreAct.diff.scBlanche).y > 100);

		Play.Game(3);
		// While paused a drag does not shoot, and a tap on resume makes the button grow within
		// 0.05 s.
		Play.Do("tap -15.9 29", "wait 1", "drag 0 0 0 -8");
		Assert.Equal(Vector3.zero, Velocity(ScoreAct.diff.scBlanche));
		Vector3 scale = Play.Obj("resume").transform.localScale;
		Play.Do("tap 0 -6", "wait 0.05");
		Assert.True(Play.Obj("resume").transform.localScale.x > scale.x);

		Play.Game(3);
		ScoreAct first = ScoreAct.diff;
		// R brings a new ScoreAct within 1.2 s and saves retry as 1.
		Play.Do("key R", "wait 1.2");
		Assert.True(ScoreAct.diff && ScoreAct.diff != first);
		Assert.Equal(1, PlayerPrefs.GetInt("retry"));
		Play.NoErrors();
	}

	[Fact]
	public void CameraShakesOnHardImpactsAndZoomsOnASuccess()
	{
		Play.Game(3, 5);
		Transform cam = Camera.main.transform;
		// A hard shot must move the camera off (0, 0, -10) within 2 s.
		ScoreAct.diff.scBlanche.Run(new Vector3(0, -200, 0));
		Assert.True(Play.Until(() => cam.position != new Vector3(0, 0, -10), 2));

		Play.Game(3, 5);
		Play.SetUpCarom();
		Play.Do("drag 0 0 0 -8");
		// A carom drops timeScale below 0.7 and the size under 28 within 1 s; 2 s later they are
		// back at 1 and 30.
		Assert.True(Play.Until(() => Time.timeScale < 0.7f && Camera.main.orthographicSize < 28, 1));
		Play.Do("wait 2");
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(30, Camera.main.orthographicSize);
		Play.NoErrors();
	}

	[Fact]
	public void DemoPlaysByItselfAndRestartsAFinishedGame()
	{
		Play.Game(3);
		// In demo the white ball shoots by itself within 3 s; once this game is marked finished, a
		// new one starts within 4 s and shoots again.
		Play.Do("demo", "key R", "wait 1.2");
		Assert.True(Play.Until(() => ScoreAct.diff.scBlanche.isRunning, 3));
		ScoreAct first = ScoreAct.diff;
		first.isFinished = true;
		Assert.True(Play.Until(() => ScoreAct.diff != first, 4));
		Assert.True(Play.Until(() => ScoreAct.diff.scBlanche.isRunning, 4));
		Play.NoErrors();
	}
}
