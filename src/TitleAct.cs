/*
 * Fades the camera background to tarcol, then loads a scene chosen from PlayerPrefs; tapping skips
 * the wait.
 */
using UnityEngine;
using System.Collections;

public class TitleAct : TapAct {
	public Color tarcol;

	// Use this for initialization
	void Start () {
		StartCoroutine("FadeIn");
	}
	IEnumerator FadeIn(){
		float t=0f;
		Color oricol=Camera.main.backgroundColor;
		while(t<1f){
			Camera.main.backgroundColor=Color.Lerp(oricol,tarcol,(float)Easing.CubicEaseOut(t,0,1,1));
			// Dividing by 16 stretches the fade to about 16 seconds.
			t+=Time.deltaTime/16f;
			yield return 0;
		}
		LoadGame();
	}

	public override bool tapDown(Vector3 pos){
		LoadGame();
		return true;
	}
	void LoadGame(){
		// Saved mode other than 2 goes straight to "frenchy"; no "tuto" key starts mode 0;
		// otherwise "menu".
		if(PlayerPrefs.HasKey("mode")&&PlayerPrefs.GetInt("mode")!=2){
			PlayerPrefs.SetInt("forceInterscreen",1);
			TouchAct.diff.LoadGame("frenchy");
		}else if(!PlayerPrefs.HasKey("tuto")){
			PlayerPrefs.SetInt("mode",0);
			TouchAct.diff.LoadGame("frenchy");
		}else{
			TouchAct.diff.LoadGame("menu");
		}
	}
}
