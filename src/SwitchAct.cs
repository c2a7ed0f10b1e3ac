/*
 * Two-state setting saved in PlayerPrefs under the key named by option, 1 for on and -1 for off.
 * Each tap flips it, swaps label and background colors, and calls TouchAct.diff.SetSound.
 */
using UnityEngine;

public class SwitchAct : TapAct {

	public string option;
	public TextMesh onRend;
	public TextMesh offRend;
	public SpriteRenderer onBackRend;
	public SpriteRenderer offBackRend;
	bool _switch = false;

	public Color onCol;
	public Color offCol;

	public Color onOnBackCol;
	public Color onOffBackCol;
	public Color offBackCol;

	// Use this for initialization
	void Start () {
		// Only a stored -1 reads as off; a missing key returns 0, so the setting starts on.
		bool onoff = (PlayerPrefs.GetInt(option)==-1)?false:true;
		// doChange false skips SetSound during startup.
		Switch(onoff,false);
	}


	public override void tapLate (Vector3 pos)
	{
		Switch();
	}

	void Switch () {
		if(_switch) {
			Switch(false);
		}
		else {
			Switch(true);
		}
	}

	void Switch(bool onoff, bool doChange = true) {
		_switch = onoff;
		if(_switch) {
			onRend.color = onCol;
			onBackRend.color = onOnBackCol;
			
			offRend.color = offCol;
			offBackRend.color = offBackCol;
			
			PlayerPrefs.SetInt(option,1);
			if(doChange) {
				TouchAct.diff.SetSound();			
			}
		}
		else {
			offRend.color = onCol;
			offBackRend.color = onOffBackCol;
			
			onRend.color = offCol;
			onBackRend.color = offBackCol;
			
			PlayerPrefs.SetInt(option,-1);
			if(doChange) {
				TouchAct.diff.SetSound();
			}
		}
	}
}
