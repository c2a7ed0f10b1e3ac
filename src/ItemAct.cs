/*
 * Uses id both to look up the label in the "modes" UI text and as the mode passed to ResetPlay and
 * saved under "mode".
 */
using System.Collections;
using UnityEngine;

public class ItemAct : TapAct
{
	public int id;

	public ItemAct ()
	{
	}

	private void Start ()
	{
		// The label is set only when a TextMesh is attached.
		if (GetComponent<TextMesh> ()) {
			GetComponent<TextMesh> ().text = SpeechAct.diff.GetUIText ("modes", id);
		}
	}

    public override void tapLate(Vector3 pos) {

        StartCoroutine("SwitchMenu");

    }

    IEnumerator SwitchMenu() {

        TouchAct.diff.CloseMenu(false);

        yield return new WaitForSeconds(0.3f);
        TouchAct.diff.ResetPlay(id);

        PlayerPrefs.SetInt("mode", id);

        TouchAct.diff.LoadGame("frenchy");

    }

}
