/*
 * A tappable button that builds a share message and passes it to SocialAct.diff.Share. In the
 * scene named "frenchy" it fills a localized template with the city, score and mode and asks for a
 * screenshot. In other scenes it shares a fixed text with no image. An instance with isTwitterOnly
 * set pins itself to the right edge of the main camera view and registers as ShareBut.diff while
 * enabled. It then checks the device orientation once a second, and Hide and Show can override its
 * visibility.
 */
using UnityEngine;
using System.Collections;

public class ShareBut : TapAct {


	public bool isTwitterOnly;

	bool isForceHidden;

	bool isPortrait = true;

	public static ShareBut diff;

	void OnEnable() {
		if(isTwitterOnly) {
			// Viewport point (1, 0.5) is the middle of the right screen edge, and the depth is the
			// negated camera z.
			Vector3 viewport = (new Vector3(1,.5f,-Camera.main.transform.position.z));
			Vector3 worldPos = Camera.main.ViewportToWorldPoint(viewport);


			// Only x and y come from the camera; z is forced to -6.
			transform.position = new Vector3(worldPos.x,worldPos.y,-6f);
			StartCoroutine("CheckOrientation");
			diff = this;
		}
	}

	void OnDisable () {
		if(isTwitterOnly) {
			diff = null;
		}
	}

	public override void tapLate(Vector3 pos) {

		if(Application.loadedLevelName == "frenchy") {
			string textTmp;
			// Mode 0 selects template index 0; every other mode shares template index 1.
			int mode = ScoreAct.diff.mode;
			if(mode == 0) {
				textTmp = SpeechAct.diff.GetUIText("sharescreen",0);
			}
			else {
				textTmp= SpeechAct.diff.GetUIText("sharescreen",1);
			}
			string text = textTmp.Replace("<city>", ScoreAct.diff.cityTxt.text);
			text = text.Replace("<score>", ScoreAct.diff.scoreTxt.text);
			text = text.Replace("<mode>", SpeechAct.diff.GetUIText("modes",mode));
			SocialAct.diff.Share(text, true, isTwitterOnly);
		}
		else {
			SocialAct.diff.Share("I play #MagicShot ! via @MagicShotScore",false,isTwitterOnly);
		}
	}

	IEnumerator CheckOrientation() {
		while (true) {
			if(isTwitterOnly) {
				// FaceUp counts as portrait. Because isPortrait flips here, the renderer and
				// collider are toggled once per orientation change rather than every second.
				if(isPortrait && Input.deviceOrientation != DeviceOrientation.Portrait && Input.deviceOrientation != DeviceOrientation.FaceUp) {
					GetComponentInChildren<Renderer>().enabled = GetComponent<BoxCollider2D>().enabled = isPortrait = false;
				}
				// isForceHidden blocks only the re-show, so after Hide() the button stays hidden
				// through portrait returns until Show() is called.
				if(!isForceHidden && !isPortrait) {
					if(Input.deviceOrientation == DeviceOrientation.Portrait || Input.deviceOrientation == DeviceOrientation.FaceUp) { 
						GetComponentInChildren<Renderer>().enabled = GetComponent<BoxCollider2D>().enabled = isPortrait = true;
					}
				}
			}
			yield return new WaitForSeconds (1f);
		}
	}

	public void Hide() {
		isForceHidden = true;
		GetComponentInChildren<Renderer>().enabled = GetComponent<BoxCollider2D>().enabled = false;
	}

	public void Show() {
		isForceHidden = false;
		GetComponentInChildren<Renderer>().enabled = GetComponent<BoxCollider2D>().enabled = true;
	}
}
