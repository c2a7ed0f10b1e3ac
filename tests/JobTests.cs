using UnityEngine;
using Xunit;

public class JobTests
{
	[Fact]
	public void CaromScoresAndMovesToTheNextTable()
	{
		Play.Game(3, 5);
		Vector3 white = ScoreAct.diff.scBlanche.transform.position;
		ScoreAct.diff.scRouge.transform.position = white + new Vector3(1, 1.2f, 0);
		ScoreAct.diff.scOrange.transform.position = white + new Vector3(-1, 1.2f, 0);
		Play.Do("drag 0 0 0 -8", "wait 1");
		Assert.Equal("70", Play.Text("score"));
		Assert.Equal(6, ScoreAct.diff.id);
		Play.NoErrors();
	}
}
