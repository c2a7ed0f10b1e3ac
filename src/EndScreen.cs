/*
 * Fills and opens the end or pause screen. It shows the mode name, score, tables and shots in the
 * mode's colour, reports a ranking value when SocialAct exists, and plays the game-over title once
 * ScoreAct is finished.
 */
using UnityEngine;

public class EndScreen : MonoBehaviour {

	public static EndScreen diff;

	public TextMesh scoreTxt;
	public TextMesh nbtableTxt;
	public TextMesh nbshotTxt;
	public TextMesh nbrankTxt;
	public TextMesh modeTxt;

	public GameObject resumeBut;
	public GameObject twitterBut;
	public GameObject retryBut;

	public TextMesh tablenameTxt;

	public Animator titre;

	public bool isOpen=false;
	public Color[] modeColor=new Color[3];

	void Awake(){diff=this;}



	public void Init(int score, int nbtable, int nbshot, int mode, string cityname, bool pause=false){

		modeTxt.text=SpeechAct.diff.GetUIText("modes", mode);

		// When paused, Resume replaces Retry; in mode 0 the table name replaces the score block.
		if(pause){
			if(mode==0){
				tablenameTxt.gameObject.SetActive(true);
				tablenameTxt.text= cityname;
				scoreTxt.transform.parent.gameObject.SetActive(false);
			}else{

			}

			resumeBut.SetActive(true);
			retryBut.SetActive(false);
		}else{
			resumeBut.SetActive(false);
			retryBut.SetActive(true);
		}






		TouchAct.diff.OpenMenu(true);
		
		// mode indexes modeColor, so it must fall within that array.
		tablenameTxt.color=nbrankTxt.color=nbshotTxt.color=nbtableTxt.color=scoreTxt.color=modeColor[mode];
		
		
		scoreTxt.text=  string.Format("{0:n0}", score);
		
		nbtableTxt.text=string.Format("{0:n0}", nbtable);
		
		nbshotTxt.text=string.Format("{0:n0}", nbshot);

		// Ranks by table count in mode 0 and by score in the other modes.
		int vartoplay = nbtable;
		if(mode>0)vartoplay = score;
		if(SocialAct.diff){
			SocialAct.diff.SetRank(mode, nbrankTxt, vartoplay);
			SocialAct.diff.AddScore("mode"+ mode, vartoplay);
		}



		
		if(ScoreAct.diff.isFinished){
			titre.SetBool("isOver",true);

		}
	}

}
