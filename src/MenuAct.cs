/*
 * Requests 60 frames per second and opens the menu at start.
 */
using UnityEngine;

public class MenuAct : MonoBehaviour {
	void Start () {
		Application.targetFrameRate = 60;
		TouchAct.diff.OpenMenu(true);
	}
}
