/*
 * Checks the game's rules end to end through the Play helpers. Each test loads a fresh game in one
 * mode, sometimes from a saved level, then drives frames and touches. It asserts on table shapes,
 * scores, slots, the countdown text and what was saved. Every test ends by requiring that the
 * engine logged no errors.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The rules the jobs rest on.
public class RuleTests
{
	/// <summary>
	/// Two tables compare equal here only when every vertex of the collider on the object named
	/// "table" matches.
	/// </summary>
	static Vector2[] Shape() => Play.Obj("table").GetComponent<PolygonCollider2D>().points;

	/// <summary>
	/// The drag pulls down by eight units, which shoots the white ball upward into the red and
	/// orange balls that SetUpCarom placed ahead of it.
	/// </summary>
	static void Carom()
	{
		Play.SetUpCarom();
		Play.Do("drag 0 0 0 -8");
		// The carom counts as done only once the game is ready for the next shot, within 8
		// seconds.
		Assert.True(Play.Until(() => ScoreAct.diff.isReadytorun, 8));
	}

	[Fact]
	public void JourneyTablesKeepTheirShapeAndTheirFormFollowsTheId()
	{
		// Id 120 loaded twice must give the same vertices, and id 121 different ones.
		Play.Game(0, 120);
		Vector2[] first = Shape();
		Play.Game(0, 120);
		Assert.Equal(first, Shape());
		Play.Game(0, 121);
		Assert.NotEqual(first, Shape());

		// Id 9000 gives the warzone form, and id 5000 a form whose value lies from 6 to 13.
		Play.Game(0, 9000);
		Assert.Equal(Schematic.warzone, TableGenerator.diff.destforme);
		Play.Game(0, 5000);
		Assert.InRange((int)TableGenerator.diff.destforme, 6, 13);
		Play.NoErrors();
	}

	[Fact]
	public void SpecialsCloseWhenTheTableIsPassed()
	{
		Play.Game(0, 43);
		// Passing table 43 must disable the red ball's spring joint.
		ScoreAct.diff.StopRun();
		Assert.False(ScoreAct.diff.scRouge.GetComponent<SpringJoint2D>().enabled);

		Play.Game(0, 19);
		ScoreAct.diff.StopRun();
		Play.Do("wait 2");
		Play.Hold(0, 0, 0, -8);
		Assert.DoesNotContain("head2", Play.Show());
		Play.Release();

		Play.Game(0, 271);
		// The border colour is read before the table is passed and must differ from the table
		// colour afterwards.
		Color bord = TableGenerator.diff.sequence.colBord;
		ScoreAct.diff.StopRun();
		Assert.NotEqual(TableGenerator.diff.sequence.colTable, bord);
		Play.NoErrors();
	}

	[Fact]
	public void EachModeCountsItsPoints()
	{
		// Slots: 7 a carom, then 7 times one more for each carom in ultra.
		Play.Game(1, 4, () => { DataStore.Save("billes1", 2); DataStore.Save("slots1", 3); });
		// With these saves, two caroms score 7 and then 14, making 21.
		Carom();
		Carom();
		Assert.Equal("21", Play.Text("score"));

		// Insane: the points triple at each carom, taken while a fallen table stands still.
		Play.Game(2);
		bool down = false;
		TableGenerator.diff.OnTableDown += () => down = true;
		for (int i = 0; i < 2; i++)
		{
			// The flag is cleared on each loop, so each carom waits for a new table fall: 7 and
			// then 21 make 28.
			down = false;
			Assert.True(Play.Until(() => down, 5));
			Carom();
		}
		Assert.Equal("28", Play.Text("score"));

		// Score: 70 a carom.
		Play.Game(3);
		Carom();
		Assert.Equal("70", Play.Text("score"));
		Play.NoErrors();
	}

	[Fact]
	public void Mode1LosesABallThenASlotAndEndsWithTheLastSlot()
	{
		// With no balls saved, the first miss costs a slot, leaving one slot shown. The second
		// miss, on the last slot, ends the game without keeping score1.
		Play.Game(1, 4, () => { DataStore.Save("billes1", 0); DataStore.Save("slots1", 2); });
		Play.Miss();
		Assert.Equal(1, ScoreAct.diff.nbSlots);
		Assert.False(ScoreAct.diff.isFinished);
		Assert.Single(Play.Obj("slots").transform.Cast<Transform>());
		Play.Do("wait 1");
		Play.Miss();
		Assert.True(ScoreAct.diff.isFinished);
		Assert.False(PlayerPrefs.HasKey("score1"));
		Play.NoErrors();
	}

	[Fact]
	public void InsaneCountdownFallsWithTheTablesAndRisesOnACarom()
	{
		Play.Game(2);
		Assert.True(Play.Until(() => Play.Text("counter") == "99", 5));
		Carom();
		Assert.True(Play.Until(() => Play.Text("counter") == "100", 5));
		Assert.True(Play.Until(() => Play.Text("counter") == "99", 5));
		Play.NoErrors();
	}

	[Fact]
	public void PullingBackWithinThreeUnitsCancelsTheShot()
	{
		Play.Game(3);
		BilleAct white = ScoreAct.diff.scBlanche;
		Play.Hold(0, 0, 0, -8);
		// Coming back to within half a unit of the start cancels the shot, whereas a pull that
		// goes out again to -8 shoots.
		Play.Hold(0, -8, 0, -0.5f, false);
		Assert.DoesNotContain("head0", Play.Show());
		Play.Release();
		Assert.False(white.isRunning);

		Play.Hold(0, 0, 0, -2);
		Play.Hold(0, -2, 0, -8, false);
		Assert.Contains("head0", Play.Show());
		Play.Release();
		Assert.True(white.isRunning);
		Play.NoErrors();
	}

	[Fact]
	public void EachModeKeepsItsOwnSavedGame()
	{
		Play.Game(3);
		Carom();
		Play.Restart();
		// Resetting play with 1 between the restarts must leave mode 3's game, which the title tap
		// restores with 70 points and id 2.
		TouchAct.diff.ResetPlay(1);
		PlayerPrefs.SetInt("mode", 3);
		Play.Restart();
		Play.Do("tap 0 0", "wait 2");
		Assert.Equal(3, ScoreAct.diff.mode);
		Assert.Equal("70", Play.Text("score"));
		Assert.Equal(2, ScoreAct.diff.id);

		// The insane mode always starts afresh.
		Play.Game(2, 40);
		// The saved level 40 is not taken up.
		Assert.NotEqual(40, ScoreAct.diff.id);
		Play.NoErrors();
	}
}
