/*
 * Tapping resets play for the current score mode, saves that mode, then loads frenchy.
 */
using UnityEngine;

public class RetryBut : TapAct {

	public override void tapLate(Vector3 pos) {
		TouchAct.diff.ResetPlay(ScoreAct.diff.mode);
		PlayerPrefs.SetInt("mode", ScoreAct.diff.mode);
		TouchAct.diff.LoadGame("frenchy");
	}
}
