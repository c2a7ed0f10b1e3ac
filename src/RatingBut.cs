/*
 * Tapping asks UniRate to open the app's rating page.
 */
using UnityEngine;

public class RatingBut : TapAct {

	public override void tapLate(Vector3 pos) {
		UniRate.Instance.OpenRatePage ();
	}
}
