/*
 * Taps return to the menu scene, but they are ignored for one second after each enable.
 */
using UnityEngine;
using System.Collections;

public class MainMenuBut : TapAct {
	public GameObject MainMenu;
	bool isActive = false;

	void OnEnable() {
		isActive = false;
		StartCoroutine("ActiveAfter");
	}

	IEnumerator ActiveAfter() {
		yield return new WaitForSeconds(1);
		isActive = true;
	}

	public override void tapLate(Vector3 pos) {
		if (isActive) {
			TouchAct.diff.LoadGame("menu");
		}
	}
}
