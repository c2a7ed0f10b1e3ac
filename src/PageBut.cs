/*
 * Tapping opens this button's page on its parent's OptionBut.
 */
using UnityEngine;

public class PageBut : TapAct {
	public Pages page;

	public override void tapLate(Vector3 pos) {
		transform.parent.GetComponent<OptionBut>().OpenPage(page);
	}
}
