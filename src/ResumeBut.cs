/*
 * Tapping calls CloseMenu(false) on the shared TouchAct.
 */
using UnityEngine;

public class ResumeBut : TapAct {

	public override void tapLate(Vector3 pos) {
		TouchAct.diff.CloseMenu(false);
	}
}
