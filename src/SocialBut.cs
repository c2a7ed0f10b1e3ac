/*
 * Tap target whose release override deliberately does nothing.
 */
using UnityEngine;

public class SocialBut : TapAct {

	public override void tapRelease(Vector3 pos) {
	}
}
