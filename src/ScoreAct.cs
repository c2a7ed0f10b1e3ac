/*
 * Runs scoring and level progress for the table game: it loads and saves per-mode state, lays out
 * the HUD and turns ball events into wins or failed shots. StartRun begins a shot; Bing marks the
 * red and orange balls as hit, and once both are, LateUpdate calls StopRun, which scores with
 * AddPlus and AddSlot, moves id to the next level and asks TableGenerator for a new table. A shot
 * without a win reaches Init through MinimalStop, CheckStop or Check2Stop, where RemoveSlot takes
 * away a ball or a slot and ends the game when none are left. In mode 0 the level id can match a
 * Specials value; OpenSpecials applies that rule and CloseSpecials undoes it before id changes.
 * Mode 2 instead runs a counter, nbInsane, on every table drop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ArabicSupport;

public class ScoreAct : TapAct {

	/// <summary>
	/// Each value is a level id: CloseSpecials casts the current id to this enum, so any id without
	/// a member falls through both switches with no effect.
	/// </summary>
	public enum Specials {
		deforme1 = 61, deforme2 = 373, deforme3 = 883, deforme4 = 1789,
		link = 43,
		miniball = 109, miniball2 = 557, miniball3 = 2333, miniball4 = 1231,
		miniblanche = 97, miniblanche2 = 233, miniblanche3 = 1181, miniblanche4 = 1493,
		repos1 = 199, repos2 = 577, repos3 = 1117, repos4 = 2017,
		sameforce = 19, endlessforce1 = 79, endlessforce2 = 499, orangeforce = 1307, rougeforce = 313,
		tuto = 0, tuto3 = 5,
		blue = 137, blue1 = 661, blue2 = 733, blue3 = 997, blue4 = 1021,
		dancing1 = 29, dancing2 = 151, dancing3 = 1979,
		samecolor1 = 271, samecolor2 = 421, samecolor3 = 2111,
		invisible = 2763
	}

	/// <summary>
	/// Set from outside to request a level. CheckInput stores one less in id and calls StopRun,
	/// which adds one back, so inputId 42 gives id 41 and then level 42 is loaded.
	/// </summary>
	public int inputId = -1;

	/// <summary>
	/// Level ids that grant the achievement "ville"+id when OpenSpecials runs for them.
	/// </summary>
	public List<int> achieveMedit;

	public GameObject endScreen;

	public TextMesh scoreTxt;
	public TextMesh plusTxt;
	public TextMesh compteurTxt;
	public TextMesh cityTxt;
	plusAnim plusSc;
	public TextMesh nbtableTxt;
	List<int> specialIds = new List<int>();
	/// <summary>
	/// Set in Awake to this instance; EffectTuto reads isRunning through it.
	/// </summary>
	public static ScoreAct diff;

	/// <summary>
	/// Set when the red or orange ball is hit in the current shot; LateUpdate ends the shot once
	/// both are true, and ResetInit clears them.
	/// </summary>
	private bool hasRouge = false;
	private bool hasOrange = false;

	DeviceOrientation curOrientation;
	public Transform carreRouge, carreOrange, carres, nbbilles;

	public GameObject billeOn;
	public BilleAct scRouge;
	public BilleAct scOrange;
	public BilleAct scBlanche;
	public BlueAct scBleu;

	public BordAct scLeft, scRight, scTop, scBottom;

	public GameObject tuto, tuto2, tuto3;

	/// <summary>
	/// True between StartRun and StopRun; Bing ignores hits while it is false.
	/// </summary>
	public bool isRunning = false;
	public bool isReadytorun = false;
	public CalcDist scDist;

	/// <summary>
	/// True once every slot holds a ball. AddSlot checks it so decay and the cheer start only on
	/// the change to full; RemoveSlot clears it when a ball is lost.
	/// </summary>
	bool ultraMode = false;
	/// <summary>
	/// Set by the endlessforce specials, which remove drag; only then can Check2Stop end a shot.
	/// </summary>
	bool noforce = false;

	GameObject[] slots;

	bool isPause = false;

	/// <summary>
	/// 0 to 3, read in Awake before Load because every save key ends with this number.
	/// </summary>
	public int mode = 0;

	/// <summary>
	/// nbBille is the number of filled slots and nbSlots the total; the Clamp calls keep nbBille
	/// within 0..nbSlots.
	/// </summary>
	public int nbBille = 4, nbSlots = 5;
	int plus = 1;
	/// <summary>
	/// Mode 2 counter: it goes down after each table drop and up after a win, the game ends when it
	/// reaches 0, and a negative value unhooks Insane.
	/// </summary>
	public int nbInsane = 100;
	bool tapOnSpot = false;

	string nextSpecialName = string.Empty;
	int score = 0, nbshots = 0;

	/// <summary>
	/// Which balls reported through CheckStop that they stopped during this shot.
	/// </summary>
	bool stopR = false;
	bool stopO = false;
	bool stopB = false;

	/// <summary>
	/// Set by StopRun and cleared by StartRun; Init gives no penalty while it is true.
	/// </summary>
	bool won = false;

	/// <summary>
	/// Set by the samecolor specials; while true, SetSpecials makes no mode 0 choice about shape or
	/// decay.
	/// </summary>
	bool isInvisible = false;

	public int id = 0;

	/// <summary>
	/// Invoked at the end of every Init; KillTuto removes itself from it.
	/// </summary>
	public System.Action OnInit;

	/// <summary>
	/// True when Load found no saved score for this mode; Start forces it true in mode 2.
	/// </summary>
	bool newGame;

	public bool isFinished;

	int tonextSpecial;

	/// <summary>
	/// Mode 1 count of wins in a row with every slot full; it sets the bonus and triggers
	/// achievements at 10, 20 and 30.
	/// </summary>
	int nbUltra;

	public GameObject twitterBut;

	/// <summary>
	/// mode has to be read before Load, because Load builds its keys from it.
	/// </summary>
	void Awake() {
		// récup instance
		ScoreAct.diff = this;

		// préférences
		if(PlayerPrefs.HasKey("mode")) {
			mode = PlayerPrefs.GetInt("mode");
		}
		newGame = Load();
		// Started by name so that it runs as a coroutine for the life of this object.
		StartCoroutine("CheckInput");
	}

	IEnumerator CheckInput() {
		while(true) {
			// The polling interval means a request made through inputId can take up to three
			// seconds to act.
			yield return new WaitForSeconds(3);
			if(inputId != -1) {
				id = inputId - 1;
				inputId = -1;
				StopRun();
			}
		}
	}

	// Use this for initialization
	void Start () {
		// Setup per mode. Mode 0 hides score and slots and shows the counter. Mode 1 starts a new
		// game with 2 balls in 3 slots, or keeps the loaded values. Mode 2 always starts fresh
		// with no slots and runs Insane on every table drop. Mode 3 uses no slots.
		switch(mode) {
			case 0 :
				nbBille = 0;
				nbSlots = 0;
				scoreTxt.gameObject.SetActive(false);
				nbtableTxt.gameObject.SetActive(false);
				plusTxt.gameObject.SetActive(false);
				compteurTxt.GetComponent<Renderer>().enabled = true;
				break;
			case 1 :
				if(newGame) {
					nbBille = 2;
					nbSlots = 3;
				}
				cityTxt.gameObject.SetActive(false);
				ControllerAct.diff.DisableHint();
				ControllerAct.diff.DisableEffect();
				BuildSlots();
				break;
			case 2 :
				newGame = true;
				nbBille = 0;
				nbSlots = 0;
				cityTxt.gameObject.SetActive(false);
				ControllerAct.diff.DisableHint();
				ControllerAct.diff.DisableEffect();
				TableGenerator.diff.OnTableDown += Insane;
				compteurTxt.GetComponent<Renderer>().enabled = true;
				break;
			case 3 :
				nbBille = 0;
				nbSlots = 0;
				cityTxt.gameObject.SetActive(false);
				BuildSlots();
				break;
		}

		// Autosave every ten seconds until End stops it.
		StartCoroutine("Saving");

		SetOrientation(DeviceOrientation.Portrait);
		// Init(true) skips the slot penalty, but it still counts a shot and resets the balls.
		Init(true);

		// A resumed game, or one flagged with forceInterscreen, opens the pause screen at once;
		// mode 0 only clears the flag.
		if(PlayerPrefs.HasKey("forceInterscreen") || !newGame) {
			PlayerPrefs.DeleteKey("forceInterscreen");
			if(mode == 0) {
				return;
			}
			PauseGame();
		}
	}

	/// <summary>
	/// Places the HUD around the table origin given by TableGenerator for each orientation.
	/// decale.x (4) is the score text's offset along its edge and decale.y (1) the offset of the
	/// other items; the rotations 0, 90, -90 and 180 degrees turn this object to match. Start calls
	/// it with Portrait.
	/// </summary>
	void SetOrientation(DeviceOrientation neworient) {

		curOrientation = neworient;

		Vector3 scrBords = TableGenerator.diff.GetOrigin();
		Vector3 decale = new Vector3(4,1,0);
		switch(curOrientation) {
			case DeviceOrientation.Portrait :
			case DeviceOrientation.FaceUp :
			case DeviceOrientation.FaceDown :
				transform.rotation = Quaternion.Euler(0,0,0);
				transform.position = new Vector3(scrBords.x+decale.y, -scrBords.y-decale.y, -1);
				compteurTxt.transform.position = new Vector3(0, scrBords.y+decale.y, -1);
				nbbilles.position = new Vector3(0, scrBords.y+3, -1);
				scoreTxt.transform.position = new Vector3(-scrBords.x-decale.x, -scrBords.y-decale.y, -1);
				cityTxt.transform.position = new Vector3(0, -scrBords.y-decale.y, -1);
				break;
			case DeviceOrientation.LandscapeRight :
				transform.rotation = Quaternion.Euler(0,0,90);
				transform.position = new Vector3(scrBords.x+decale.y, scrBords.y+decale.y, -1);
				compteurTxt.transform.position = new Vector3(-scrBords.x-decale.y, 0, -1);
				nbbilles.position = new Vector3(-scrBords.x-3, 0, -1);
				scoreTxt.transform.position = new Vector3(scrBords.x+decale.y, -scrBords.y-decale.x, -1);
				cityTxt.transform.position = new Vector3(scrBords.x+decale.y, 0, -1);
				break;
			case DeviceOrientation.LandscapeLeft :
				transform.rotation = Quaternion.Euler(0,0,-90);
				transform.position = new Vector3(-scrBords.x-decale.y, -scrBords.y-decale.y, -1);
				compteurTxt.transform.position = new Vector3(scrBords.x+decale.y, 0, -1);
				nbbilles.position = new Vector3(scrBords.x+3, 0, -1);
				scoreTxt.transform.position = new Vector3(-scrBords.x-decale.y, scrBords.y+decale.x, -1);
				cityTxt.transform.position = new Vector3(-scrBords.x-decale.y, 0, -1);
				break;
			case DeviceOrientation.PortraitUpsideDown :
				transform.rotation = Quaternion.Euler(0,0,180);
				transform.position = new Vector3(-scrBords.x-decale.y, scrBords.y+decale.y, -1);
				compteurTxt.transform.position = new Vector3(0, -scrBords.y-decale.y, -1);
				nbbilles.position = new Vector3(0, -scrBords.y-3, -1);
				scoreTxt.transform.position = new Vector3(scrBords.x+decale.x, scrBords.y+decale.y, -1);
				cityTxt.transform.position = new Vector3(0, scrBords.y+decale.y, -1);
				break;
		}

		// The floating bonus text always starts at the world origin, whatever the orientation.
		plusTxt.transform.position = Vector3.zero;
	}

	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Hides the HUD, then steps id one by one up to 2764, loading each table and waiting half a
	/// second before capturing it to screenshot/s&lt;id&gt;.png.
	/// </summary>
	IEnumerator DoScreenshot() {
		GetComponent<Renderer>().enabled = false;
		nbbilles.gameObject.SetActive(false);
		scoreTxt.gameObject.SetActive(false);
		cityTxt.gameObject.SetActive(false);
		compteurTxt.gameObject.SetActive(false);
		nbtableTxt.gameObject.SetActive(false);

		TableGenerator.diff.Accelerate(6);

		while(id < 2764) {
			yield return 0;
			id++;
			TableGenerator.diff.NewTable(id, false, false);
			yield return new WaitForSeconds(0.5f);
			Application.CaptureScreenshot("screenshot/s"+id+".png");
			yield return 0;
		}
	}

	/// <summary>
	/// Gets ready for a new shot: clears the per-shot stop and hit flags and marks the table ready
	/// to run.
	/// </summary>
	public void ResetInit() {
		stopR = stopO = stopB = false;
		isReadytorun = true;
		hasRouge = false;
		hasOrange = false;
	}

	/// <summary>
	/// Ends one shot and prepares the next. It stops MinimalStop first so that a pending timeout
	/// cannot call Init a second time. A shot that was not won, when this is not the first call,
	/// costs a ball or slot and resets the bonus before the balls are reset and OnInit fires.
	/// </summary>
	public void Init(bool firsttime = false) {
		StopCoroutine("MinimalStop");
		if(!won && !firsttime) {
			RemoveSlot();
			ResetPlus();
		}

		// In mode 1, having no balls left makes the last slot start to shake as a warning.
		if(mode == 1 && nbBille == 0) {
			SlotFear();
		}
		nbshots++;

		ResetInit();
		Reset(scRouge);
		Reset(scOrange);
		Reset(scBlanche);

		if(OnInit != null) {
			OnInit();
		}
	}

	/// <summary>
	/// Keys carry the mode number, so mode 1 writes "score1", "plus1" and so on, and the modes
	/// never share saves.
	/// </summary>
	void Save() {
		DataStore.Save("score"+mode.ToString(), score);
		DataStore.Save("plus"+mode.ToString(), plus);
		DataStore.Save("shots"+mode.ToString(), nbshots);
		DataStore.Save("level"+mode.ToString(), id);
		DataStore.Save("billes"+mode.ToString(), nbBille);
		DataStore.Save("slots"+mode.ToString(), nbSlots);
	}

	/// <summary>
	/// Saves every ten seconds; together with OnApplicationQuit this limits what a crash can lose
	/// to about ten seconds of play.
	/// </summary>
	IEnumerator Saving() {
		while(true) {
			yield return new WaitForSeconds(10);
			Save();
		}
	}

	/// <summary>
	/// Does nothing when the mode has no slots; otherwise it rebuilds the slot row and sets score
	/// and shot count to zero.
	/// </summary>
	void ResetScore() {
		if(nbSlots == 0) {
			return;
		}
		BuildSlots();
		score = 0;
		scoreTxt.text = "0";
		nbshots = 0;
	}

	/// <summary>
	/// Returns true for a new game. When there is no saved score, plus is cleared, and modes above
	/// 0 start at level 1 while mode 0 keeps id 0. In mode 2 an existing save is never read; it
	/// only returns false.
	/// </summary>
	bool Load() {
		if(!PlayerPrefs.HasKey("score"+mode.ToString())) {
			ResetPlus();
			if(mode > 0) {
				id = 1;
			}
			return true;
		}

		if(mode == 2) {
			return false;
		}

		score = DataStore.Load<int>("score"+mode.ToString());

		// "{0:n0}" adds group separators, so 1234567 shows as 1,234,567 in an English culture.
		scoreTxt.text = string.Format("{0:n0}", score);
		plus = DataStore.Load<int>("plus"+mode.ToString());
		nbshots = DataStore.Load<int>("shots"+mode.ToString());
		id = DataStore.Load<int>("level"+mode.ToString());
		nbBille = DataStore.Load<int>("billes"+mode.ToString());
		nbSlots = DataStore.Load<int>("slots"+mode.ToString());

		return false;
	}

	void OnApplicationQuit() {
		Save();
	}

	/// <summary>
	/// Registers a hit on a coloured ball during a run. The first hit on a colour activates it; if
	/// the other colour is still unhit, that ball is asked to TestOverlap. Any other tag is
	/// ignored.
	/// </summary>
	public void Bing(string tag) {
		if(!isRunning) {
			return;
		}

		switch(tag) {
			case "rouge" :
				if(!hasRouge) {
					AddRouge();
					if(!hasOrange) {
						scOrange.TestOverlap();
					}
				}
				break;
			case "orange" :
				if(!hasOrange) {
					AddOrange();
					if(!hasRouge) {
						scRouge.TestOverlap();
					}
				}
				break;
		}
		
	}

	/// <summary>
	/// Marks a ball as hit like Bing does, but with no isRunning check and no overlap test.
	/// </summary>
	public void Add(string tag) {
		switch(tag) {
			case "rouge" :
				AddRouge();
				break;
			case "orange" :
				AddOrange();
				break;
		}
	}

	void AddRouge() {
		hasRouge = true;
		scRouge.Activate();
	}

	void AddOrange() {
		hasOrange = true;
		scOrange.Activate();
	}

	/// <summary>
	/// Runs after every Update in the frame, so hits from either ball in the same frame are counted
	/// first; StopRun clears isRunning, so the win fires once.
	/// </summary>
	void LateUpdate() {
		if(isRunning && hasRouge && hasOrange) {
			StopRun();
		}
	}

	void Reset(BilleAct scBille) {
		scBille.Reset();
	}

	/// <summary>
	/// Expects slots to have nbSlots entries, so it has to run before nbSlots changes, as
	/// RemoveSlot does.
	/// </summary>
	void DestroySlots() {
		for(int i=0; i<nbSlots; i++) {
			Destroy(slots[i]);
		}
	}

	/// <summary>
	/// Creates nbSlots markers under nbbilles, spaced 4 apart and centred: with 3 slots, i-(3-1)/2
	/// gives -1, 0, 1, so x is -4, 0, 4. The first nbBille markers have their animator set to "on".
	/// </summary>
	void BuildSlots() {
		slots = new GameObject[nbSlots];
		for(int i=0; i<nbSlots; i++) {
			Vector3 target = new Vector3(i-(nbSlots-1)/2.0f, 0) * 4;
			GameObject go = Instantiate(billeOn, nbbilles.transform.position, Quaternion.identity) as GameObject;
			go.transform.parent = nbbilles;
			go.transform.localPosition = target;
			slots[i] = go;
			if(i < nbBille) {
				slots[i].GetComponent<Animator>().SetBool("on", true);
			} else {
				slots[i].GetComponent<Animator>().SetBool("on", false);
			}
		}
	}

	/// <summary>
	/// Updates only the "on" flags of the existing markers; the number of slots must not have
	/// changed since BuildSlots.
	/// </summary>
	void UpdateSlots() {	

		for(int i=0; i<nbSlots; i++) {
			if(i < nbBille) {
				slots[i].GetComponent<Animator>().SetBool("on", true);
			} else {
				slots[i].GetComponent<Animator>().SetBool("on", false);
			}
		}


	}

	/// <summary>
	/// Final game over: stops the autosave, turns off the controls and shows the end screen with
	/// score, level, shots, mode and city label.
	/// </summary>
	void End() {
		StopCoroutine("Saving");
		twitterBut.SetActive(true);
		TouchAct.diff.ResetPlay();
		ControllerAct.diff.SetActivate(false, false, false);
		isFinished = true;
		endScreen.SetActive(true);
		endScreen.GetComponent<EndScreen>().Init(score, id, nbshots, mode, cityTxt.text);
	}

	void SlotFear() {
		StopCoroutine("DoSlotFear");
		StartCoroutine("DoSlotFear");
	}

	/// <summary>
	/// Shakes the last slot more and more while nbBille is 0: t grows by deltaTime/4 up to 1.6, so
	/// the jitter reaches ±0.16 after 6.4 seconds. The loop also stops when the slot has been
	/// destroyed, which the Unity null check on the Transform detects, and the position is restored
	/// only if the slot still exists.
	/// </summary>
	IEnumerator DoSlotFear() {
		float t = 0;

		Vector3 oripos = slots[slots.Length-1].transform.localPosition;
		Transform slotfear = slots[slots.Length-1].transform;
		while(nbBille == 0 && slotfear) {
			slotfear.localPosition = oripos + new Vector3(Utils.Rand(-0.1f, 0.1f), Utils.Rand(-0.1f, 0.1f), 0) * t;
			t = Mathf.Clamp(t + Time.deltaTime / 4, 0, 8/5f);
			yield return 0;
		}
		if(slotfear) {
			slotfear.localPosition = oripos;
		}
	}

	/// <summary>
	/// Penalty for a shot that was not won. With balls left, one ball is lost, decay stops and
	/// ultraMode ends. With no balls, a slot is lost and the row is rebuilt, or the game ends when
	/// it was the last slot. Modes without slots are unaffected.
	/// </summary>
	void RemoveSlot() {
		if(nbSlots == 0) {
			return;
		}
		if(nbBille == 0) {
			if(nbSlots == 1) {
				if(JukeBox.diff) {
					JukeBox.diff.PlaySource(GetComponent<AudioSource>(), endInsanity);
				}
				End();
			} else {
				DestroySlots();
				nbSlots--;
				BuildSlots();
				if(JukeBox.diff) {
					JukeBox.diff.PlaySource(GetComponent<AudioSource>(), looseSlot);
				}
			}
		} else {
			if(JukeBox.diff) {
				JukeBox.diff.PlaySource(GetComponent<AudioSource>(), looseBall);
			}
			nbBille = Mathf.Clamp(nbBille-1, 0, nbSlots);
			TableGenerator.diff.StopDecay();
			ultraMode = false;
			UpdateSlots();
			
		}
	}

	/// <summary>
	/// Reward for a win: adds a ball. Filling the last slot starts ultraMode, the cheer and table
	/// decay only on that change to full; otherwise a gain sound plays.
	/// </summary>
	void AddSlot() {
		if(nbSlots == 0) {
			return;
		}
		nbBille = Mathf.Clamp(nbBille+1, 0, nbSlots);
		if(nbBille == nbSlots) {
			if(!ultraMode) {
				ultraMode = true;
				SlotCheer();
				TableGenerator.diff.StartDecay();
			}
		} else {
			if(JukeBox.diff) {
				JukeBox.diff.PlaySource(GetComponent<AudioSource>(), gainBall, 2);
			}
		}
		UpdateSlots();
	}

	public AudioClip looseSlot, looseBall, gainBall, endPurity, endInsanity;

	void SlotCheer() {
		StopCoroutine("DoSlotCheer");
		StartCoroutine("DoSlotCheer");
	}

	/// <summary>
	/// Pulses every slot between its own scale and 1.3 times that scale, following BounceEaseIn of
	/// Time.time, for as long as every slot is full, then restores the scale. It waits one frame
	/// first.
	/// </summary>
	IEnumerator DoSlotCheer() {
		float t = 0;

		Vector3 oriscale = slots[0].transform.localScale;
		Vector3 tscale = slots[0].transform.localScale * 1.3f;

		yield return 0;
		while(nbBille == nbSlots) {
			for(int i=0; i<slots.Length; i++) {
				slots[i].transform.localScale = Vector3.Lerp(oriscale, tscale, (float)Easing.BounceEaseIn(Time.time, 0, 1, 1));
			}
			yield return 0;
		}
			for(int i=0; i<slots.Length; i++) {
				slots[i].transform.localScale = oriscale;
			}

	}

	/// <summary>
	/// One-second pop of the bonus text: sin(π+2πt) equals -sin(2πt), so it falls to -1 at t=0.25,
	/// is 0 at t=0.5 and peaks at +1 at t=0.75, where the scale is 1.3 and the alpha is 1.
	/// </summary>
	IEnumerator MovePlus(string plus) {
		float t = 0;

		plusTxt.text = plus;
		plusTxt.GetComponent<Renderer>().enabled = true;
		while(t < 1) {
			float sin = Mathf.Sin(Mathf.PI + t * Mathf.PI * 2);
			plusTxt.transform.localScale = new Vector3(0.3f+sin, 0.3f+sin, 1);
			plusTxt.color = new Color(0.6f,sin, sin, sin);
			t+=Time.deltaTime;
			yield return 0;
		}
		plusTxt.GetComponent<Renderer>().enabled = false;
	}

	/// <summary>
	/// Mode 2 keeps its multiplier when a shot fails; the other modes set it back to 0.
	/// </summary>
	public void ResetPlus() {
		if(mode == 2) {
			return;
		}
		plus = 0;
		plusTxt.GetComponent<Renderer>().enabled = false;
		plusTxt.transform.position = Vector3.zero;
	}

	public void Display(string text) {
		StopCoroutine("MovePlus");
		StartCoroutine("MovePlus", text);
	}

	/// <summary>
	/// Scores a win. Full slots give 70, and so does mode 0, because there 0 equals 0. Mode 2
	/// triples plus within 7..7,000,000: 0 clamps to 7, then 21, 63 and so on. Mode 1 gives
	/// 7*(1+nbUltra), so the first full win pays 14 and the second 21. Slots that are not full pay
	/// 7 and, in mode 1, reset the streak.
	/// </summary>
	public void AddPlus(int nb=1) {
		if(nbBille == nbSlots) {

			plus=mode==2?Mathf.Clamp(plus*3, 7, 7000000):70;
			if(mode == 1) {
				nbUltra++;
				plus = 7 * (1 + nbUltra);
				if(nbUltra == 10) {
					SocialAct.diff.AddAchieve("1_1", 100);
				} else if(nbUltra == 20) {
					SocialAct.diff.AddAchieve("1_2", 100);
				} else if(nbUltra == 30) {
					SocialAct.diff.AddAchieve("1_3", 100);
				}
			}
		} else {

			if(mode == 1) {
				nbUltra = 0;
			}
			plus=7;
		}
		StopCoroutine("MovePlus");
		StartCoroutine("MovePlus", "+"+plus.ToString());
		score+=plus;
		scoreTxt.text = string.Format("{0:n0}", score);
		if(mode == 2) {
			// Mode 2 score tiers are awarded in order, each once, tracked by scoAchieve; the
			// checks run one after another, so a single large jump can unlock several tiers in one
			// call.
			if(scoAchieve == 0 && score > 99) {
				SocialAct.diff.AddAchieve("2_1", 100);
				scoAchieve = 1;
			} 
			if(scoAchieve == 1 && score > 999999) {
				SocialAct.diff.AddAchieve("2_2", 100);
				scoAchieve = 2;
			} 
			if(scoAchieve == 2 && score > 1999999) {
				SocialAct.diff.AddAchieve("2_3", 100);
				scoAchieve = 3;
			}
			if(scoAchieve == 3 && score > 49999999) {
				SocialAct.diff.AddAchieve("2_4", 100);
				scoAchieve = 4;
			} 
			if(scoAchieve == 4 && score > 99999999) {
				SocialAct.diff.AddAchieve("2_5", 100);
				scoAchieve = 5;
			} 
		} 
	}

	/// <summary>
	/// Index of the next mode 2 score tier to check in AddPlus.
	/// </summary>
	int scoAchieve = 0;

	/// <summary>
	/// Starts a shot with a six-second limit. Init cancels MinimalStop, but StopRun does not, so
	/// after a win the timer still calls Init, which gives no penalty because won is true.
	/// </summary>
	public void StartRun() {
		isRunning = true;
		isReadytorun = false;

		won = false;

		StartCoroutine("MinimalStop");
	}

	IEnumerator MinimalStop() {
		yield return new WaitForSeconds(6);
		Init();
	}

	/// <summary>
	/// Win path: scores, adds a ball, then closes the current special before incrementing id,
	/// because CloseSpecials reads the old id. The new id is saved at once. In mode 2 with the
	/// counter still positive, no table is requested here; isInsanePositive tells DelayInsane to
	/// count up instead.
	/// </summary>
	public void StopRun(bool direct = false) {
		AddPlus();
		AddSlot();
		won = true;

		twitterBut.SetActive(false);
			CloseSpecials();
			id++;
			DataStore.Save("level"+mode.ToString(), id);
			if(mode == 2 && nbInsane > 0) {
				isInsanePositive = true;
			} else {
				TableGenerator.diff.NewTable(id, true, direct);
			}
			TouchAct.diff.JuicyZoom();
			isRunning = false;
	}

	/// <summary>
	/// Mode 2 handler for a table drop. At 0 it ends the game but still schedules DelayInsane;
	/// below 0 it unhooks itself.
	/// </summary>
	void Insane() {
		if(nbInsane > -1) {
			if(nbInsane == 0) {
				if(JukeBox.diff) {
					JukeBox.diff.PlaySource(GetComponent<AudioSource>(), endInsanity);
				}
				End();
			}
			StartCoroutine("DelayInsane");
		} else {
			TableGenerator.diff.OnTableDown -= Insane;
		}
	}

	bool isInsanePositive = false;

	/// <summary>
	/// Waits (nbInsane+10)/100 seconds, so 1.1 s at 100 and 0.1 s at 0, and longer while paused.
	/// After a win it raises the counter; otherwise it lowers it and calls IncreaseOdd. Then it
	/// speeds up and loads a random table id from RandInt(10, 2700). At exactly 50 the insane
	/// shader is switched on.
	/// </summary>
	IEnumerator DelayInsane() {
		yield return new WaitForSeconds((nbInsane+10)/100f);
		while(isPause) {
			yield return new WaitForSeconds(0.5f);
		}
		if(isInsanePositive) {
			isInsanePositive = false;
			nbInsane++;
			compteurTxt.text = nbInsane.ToString();
			yield return new WaitForSeconds(0.5f);
		} else {
			nbInsane--;
			JukeBox.diff.IncreaseOdd();
			compteurTxt.text = nbInsane.ToString();
		}

		TableGenerator.diff.Accelerate();
		TableGenerator.diff.NewTable(Utils.RandInt(10, 2700), true);

		if(nbInsane == 50) {
			TableGenerator.diff.InsaneShader();
		}
	}

	/// <summary>
	/// Only active during the endlessforce specials: it ends the shot when all three balls are
	/// running and report zero acceleration.
	/// </summary>
	public void Check2Stop() {
		if(!noforce) {
			return;
		}
		if(scRouge.GetAcc() == 0 && scRouge.isRunning && scOrange.GetAcc() == 0 && scOrange.isRunning && scBlanche.GetAcc() == 0 && scBlanche.isRunning) {
			Init();
			
		}
	}

	/// <summary>
	/// Records which ball stopped; a ball that is not running counts as stopped, and Init runs once
	/// all three count.
	/// </summary>
	public void CheckStop(string tag) {
		switch(tag) {
			case "rouge" :
				stopR = true;
				break;
			case "orange" :
				stopO = true;
				break;
			case "blanche" :
				stopB = true;
				break;
		}
		if(stopR || !scRouge.isRunning) {
			if(stopO || !scOrange.isRunning) {
				if(stopB || !scBlanche.isRunning) {
					Init();
					
				}
			}
		}
	}

	public bool isSpecial = false;

	/// <summary>
	/// Opens the special for the new level, then in mode 0 picks table handling: ids 1 to 9 get
	/// fixed shapes, a level with no special label stops decay, and a named special starts decay
	/// and shows the share button. Labels are updated half a second later.
	/// </summary>
	public void SetSpecials(Specials spec, string city) {
		string curSpec = OpenSpecials(spec);

		if(mode == 0 && !isInvisible) {
			if(id > 0 && id < 10) {
				StartShape(id);
			} else if(curSpec == string.Empty) {
				TableGenerator.diff.StopDecay(true);
			} else if(id > 0) {
				twitterBut.SetActive(true);
				TableGenerator.diff.StartDecay(true);
			}
		}

		StartCoroutine(WaitAndSet(id, city, curSpec));
	}

	/// <summary>
	/// The id parameter hides the field and keeps the value from when it was scheduled. A special
	/// shows its name instead of the city and leaves the table number unchanged; the city string is
	/// URL-unescaped.
	/// </summary>
	IEnumerator WaitAndSet(int id, string city, string spename) {
		yield return new WaitForSeconds(0.5f);
		if(spename == string.Empty) {
			nbtableTxt.text = string.Format("{0:n0}", id);
			cityTxt.text = WWW.UnEscapeURL(city);
		} else { 
			cityTxt.text = spename;
		}
		
		if(mode == 0 && id > 0) {
			compteurTxt.text = "#"+string.Format("{0:n0}", id);
		}
	}

	IEnumerator WaitAndActive(GameObject target) {
		yield return new WaitForSeconds(1f);
		target.SetActive(true);
		TextMesh texte = target.GetComponentInChildren<TextMesh>();
		SpeechAct.diff.SetSpecialFont(texte);
		texte.text = SpeechAct.diff.GetUIText(target.name, 0);
	}

	/// <summary>
	/// Applies a special's rule and returns its label; an empty string means no label. Modes above
	/// 0 have no specials. isSpecial is set before the switch and cleared only by the default
	/// branch, so tutorial cases keep it true even when they return empty.
	/// </summary>
	public string OpenSpecials(Specials spec) {
		if(mode > 0) {
			return string.Empty;
		}

		isSpecial = true;

		// Checked for every level in mode 0, special or not, before the switch.
		if(achieveMedit.Contains(id)) {
			SocialAct.diff.AddAchieve("ville"+id, 100);
		}
		switch(spec) {
			case Specials.tuto :
				// Returns at once once the tutorial has been completed, which CloseSpecials
				// records under "tuto1".
				if(PlayerPrefs.HasKey("tuto1")) {
					return string.Empty;
				}
				PlayerPrefs.SetInt("tuto", 1);
				scBlanche.forceRepos = new Vector3(0,4,0);
				scRouge.forceRepos = new Vector3(1,10,0);
				scOrange.forceRepos = new Vector3(-6,14,0);
				ControllerAct.diff.OnSling += Tuto;
				tuto.SetActive(true);
				return " ";
			case Specials.tuto3 :
				if(PlayerPrefs.HasKey("tuto3")) {
					return string.Empty;
				}
				PlayerPrefs.SetInt("tuto3", 1);
				StartCoroutine("WaitAndActive", tuto3);
				ControllerAct.diff.OnShot += RemoveTuto3;
				return string.Empty;
			// Moves the coloured balls away and hides them until any border raises OnTouchBord,
			// while ChronicoChange keeps swapping tables.
			case Specials.invisible :
				scRouge.transform.position = new Vector3(0,-20,0);
				scOrange.transform.position = new Vector3(0,20,0);
				scRouge.gameObject.SetActive(false);
				scOrange.gameObject.SetActive(false);
				scLeft.OnTouchBord += Invisible;
				scRight.OnTouchBord += Invisible;
				scBottom.OnTouchBord += Invisible;
				scTop.OnTouchBord += Invisible;
				StartCoroutine("ChronicoChange");
				return "The End";
			case Specials.miniball :
				SmallBalls(0.6f);
				return "Isaura";
			case Specials.miniball2 :
				SmallBalls(2f);
				return "Argia";
			case Specials.miniball3 :
				SmallBalls(0.3f);
				return "Marozia";
			case Specials.miniball4 :
				SmallBalls(3f);
				return "Irene";
			case Specials.miniblanche :
				SmallWhite(0.6f);
				return "Raissa";
			case Specials.miniblanche2 :
				SmallWhite(2f);
				return "Zenobia";
			case Specials.miniblanche3 :
				SmallWhite(0.3f);
				return "Eutropia";
			case Specials.miniblanche4 :
				SmallWhite(3f);
				return "Adelma";
			case Specials.link :
				scRouge.GetComponent<SpringJoint2D>().enabled = true;
				return "Chloe";
			case Specials.sameforce :
				ControllerAct.diff.SetActivate(true, true, true);
				ControllerAct.diff.DisableHint();
				return "Zaira";
			case Specials.rougeforce :
				ControllerAct.diff.SetActivate(false, true, false);
				ControllerAct.diff.DisableHint();
				return "Trude";
			case Specials.orangeforce :
				ControllerAct.diff.SetActivate(false, false, true);
				ControllerAct.diff.DisableHint();
				return "Penthesilea";
			case Specials.deforme1 :
				scBlanche.OnHitBande += Deforme;
				return "Beersheba";
			case Specials.deforme2 :
				scBlanche.OnHitBande += Deforme;
				return "Andria";
			case Specials.deforme3 :
				scBlanche.OnHitBande += Deforme;
				return "Thekla";
			case Specials.deforme4 :
				scBlanche.OnHitBande += Deforme;
				return "Armilla";
			case Specials.repos1 :
				scRouge.forceRepos = new Vector3(0,2,0);
				scOrange.forceRepos = new Vector3(0,10,0);
				scBlanche.forceRepos = new Vector3(0,-6,0);
				return "Tamara";
			case Specials.repos2 :
				scBlanche.forceRepos = new Vector3(0,2,0);
				scRouge.forceRepos = new Vector3(0,10,0);
				scOrange.forceRepos = new Vector3(0,-6,0);
				return "Zoe";
			case Specials.repos3 :
				scRouge.forceRepos = new Vector3(-5,-6,0);
				scOrange.forceRepos = new Vector3(5,13,0);
				scBlanche.forceRepos = new Vector3(0,-6,0);
				return "Zirma";
			case Specials.repos4 :
				scRouge.forceRepos = new Vector3(0,2,0);
				scBlanche.forceRepos = new Vector3(0,10,0);
				scOrange.forceRepos = new Vector3(0,-6,0);
				return "Olivia";
			case Specials.blue :
				scBleu.gameObject.SetActive(true);
				scBleu.power = 1.4f;
				return "Fedora";
			case Specials.blue1 :
				scBleu.gameObject.SetActive(true);
				scBleu.power = 1.5f;
				return "Dorothea";
			case Specials.blue2 :
				scBleu.gameObject.SetActive(true);
				scBleu.power = -2f;
				return "Zobeide";
			case Specials.blue3 :
				scBleu.gameObject.SetActive(true);
				scBleu.power = -6;
				return "Anastasia";
			case Specials.blue4 :
				scBleu.gameObject.SetActive(true);
				scBleu.power = 1.6f;
				return "Despina";
			case Specials.endlessforce1 :
				noforce = true;
				ControllerAct.diff.DisableHint();
				// Sets drag on all three balls to 0 so they keep moving; Check2Stop takes over
				// ending the shot, and CloseSpecials puts the drag back to 1.3.
				TableGenerator.diff.ForceTable(new Table(0,1,0,0.05f,1,Schematic.gaps));
				scRouge.GetComponent<Rigidbody2D>().drag = scOrange.GetComponent<Rigidbody2D>().drag = scBlanche.GetComponent<Rigidbody2D>().drag = 0;
				return "Diomira"; 
			case Specials.endlessforce2 :
				noforce = true;
				ControllerAct.diff.DisableHint();
				TableGenerator.diff.ForceTable(new Table(0,1,0,0.142f,1,Schematic.gaps));
				scRouge.GetComponent<Rigidbody2D>().drag = scOrange.GetComponent<Rigidbody2D>().drag = scBlanche.GetComponent<Rigidbody2D>().drag = 0;
				return "Maurilia";
			case Specials.dancing1 :
				Dance();
				return "Phyllis";
			case Specials.dancing2 :
				Dance(2);
				return "Baucis";
			case Specials.dancing3 :
				Dance(3);
				return "Zemrude";
			case Specials.samecolor1 :
				// Keeps the border colour in sCol and paints the borders with the table colour;
				// CloseSpecials puts it back.
				sCol = TableGenerator.diff.sequence.colBord;
				TableGenerator.diff.sequence.colBord = TableGenerator.diff.sequence.colTable;
				isInvisible = true;
				return "Berenice";
			case Specials.samecolor2 :
				sCol = TableGenerator.diff.sequence.colBord;
				TableGenerator.diff.sequence.colBord = TableGenerator.diff.sequence.colTable;
				isInvisible = true;
				return "Olinda";
			case Specials.samecolor3 :
				sCol = TableGenerator.diff.sequence.colBord;
				TableGenerator.diff.sequence.colBord = TableGenerator.diff.sequence.colTable;
				isInvisible = true;
				return "Marozia";
			default :
				isSpecial = false;
				return string.Empty;
		}
	}

	Color sCol;

	/// <summary>
	/// Undoes the special for the current id, so it must run before id changes. The restored scale,
	/// mass and drag are fixed values, the same base values that SmallBalls and SmallWhite scale
	/// from.
	/// </summary>
	public void CloseSpecials() {
		if(mode > 0) {
			return;
		}
		isSpecial = false;

		Specials cur = (Specials) id;
		switch(cur) {
			case Specials.miniball :
			case Specials.miniball2 :
			case Specials.miniball4 :
			case Specials.miniball3 :
				Transform curtrans = scRouge.transform;
				curtrans.localScale = scOrange.transform.localScale = curtrans.localScale = new Vector3(2.8125f, 2.8125f, 1);
				scRouge.GetComponent<Rigidbody2D>().mass = scOrange.GetComponent<Rigidbody2D>().mass = curtrans.GetComponent<Rigidbody2D>().mass = 0.04f;
				ControllerAct.diff.EnableHint();
				break;
			case Specials.miniblanche :
			case Specials.miniblanche2 :
			case Specials.miniblanche3 :
			case Specials.miniblanche4 :
				scBlanche.transform.localScale = new Vector3(2.8125f, 2.8125f, 1);
				scBlanche.GetComponent<Rigidbody2D>().mass = 0.04f;
				ControllerAct.diff.EnableHint();
				break;
			case Specials.link :
				scRouge.GetComponent<SpringJoint2D>().enabled = false;
				break;
			case Specials.sameforce :
			case Specials.rougeforce :
			case Specials.orangeforce :
				ControllerAct.diff.EnableHint();
				ControllerAct.diff.SetActivate(true, false, false);
				break;
			case Specials.deforme1 :
			case Specials.deforme2 :
			case Specials.deforme3 :
			case Specials.deforme4 :
				scBlanche.OnHitBande -= Deforme;
				break;
			case Specials.tuto :
				scRouge.StopInfiniteAround();
				scOrange.StopInfiniteAround();
				if(tuto.activeSelf) {
					PlayerPrefs.SetInt("tuto1", 1);
					KillTuto();
				}
				// Both tutorials also clear the forced positions set up for them.
				goto case Specials.repos1;
			case Specials.tuto3 :
				Time.timeScale = 1;
				RemoveTuto3();
				goto case Specials.repos1;
			case Specials.repos1 :
			case Specials.repos2 :
			case Specials.repos3 :
			case Specials.repos4 :
				scRouge.forceRepos = scOrange.forceRepos = scBlanche.forceRepos = Vector3.zero;
				break;
			case Specials.blue :
			case Specials.blue1 :
			case Specials.blue2 :
			case Specials.blue3 :
			case Specials.blue4 :
				scBleu.gameObject.SetActive(false);
				break;
			case Specials.endlessforce1 :
			case Specials.endlessforce2 :
				noforce = false;
				ControllerAct.diff.EnableHint();
				scRouge.GetComponent<Rigidbody2D>().drag = scOrange.GetComponent<Rigidbody2D>().drag = scBlanche.GetComponent<Rigidbody2D>().drag = 1.3f;
				break;
			case Specials.dancing1 :
			case Specials.dancing2 :
			case Specials.dancing3 :
				InterruptDance();
				break;
			case Specials.samecolor1 :
			case Specials.samecolor2 :
			case Specials.samecolor3 :
				TableGenerator.diff.sequence.colBord = sCol;
				isInvisible = false;
				break;
			case Specials.invisible :
				StopCoroutine("ChronicoChange");
				break;
		}


	}

	/// <summary>
	/// Every three seconds loads a random table from RandInt(1000, 2000). i cycles 0..5, and on the
	/// tick where it is 4 a fixed table is forced just before the random one.
	/// </summary>
	IEnumerator ChronicoChange() {
		int i = 0;
		while(true) {
			yield return new WaitForSeconds(3);
			if(i == 4) {
				TableGenerator.diff.ForceTable(new Table(0.97f,0.9f,0.9f,0.4f,0.8f,Schematic.gaps));
			}
			TableGenerator.diff.NewTable(Utils.RandInt(1000, 2000), false);
			i++;
			if(i > 5) {
				i = 0;
			}
		}
	}

	void RemoveTuto3() {
		ControllerAct.diff.OnShot -= RemoveTuto3;
		tuto3.SetActive(false);
	}

	private IEnumerator WaitAndLoad(string level) {
		yield return new WaitForSeconds(1);

		TouchAct.diff.LoadGame(level);
	}

	/// <summary>
	/// Restarts the dance so that two dance coroutines never run at once.
	/// </summary>
	void Dance(float multi = 1) {
		StopCoroutine("Dancing");
		StartCoroutine("Dancing", multi);
	}

	void InterruptDance() {
		StopCoroutine("Dancing");
	}

	/// <summary>
	/// Every 0.1 s pushes both coloured balls with the same force: the direction is sin(ang)*360
	/// degrees around Z and the strength 6*fever*multi. fever starts at 1 and grows by twice that
	/// frame's deltaTime, capped at 7, so the push goes from 6*multi up to 42*multi.
	/// </summary>
	IEnumerator Dancing(float multi) {
		float fever = 1;
		float ang = 0;

		while(true) {
			ang+=fever * Mathf.PI*4;
			Vector3 step = Quaternion.AngleAxis((Mathf.Sin(ang))*360,Vector3.forward) * Vector3.up * fever*6 * multi;
			scOrange.GetComponent<Rigidbody2D>().AddForce(step);
			scRouge.GetComponent<Rigidbody2D>().AddForce(step);
			fever=Mathf.Clamp(fever+Time.deltaTime*2, 0, 7);
			yield return new WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// Scale and mass change in proportion to size: 0.6 gives scale 1.6875 and mass 0.024, from the
	/// base values 2.8125 and 0.04.
	/// </summary>
	void SmallBalls(float size) {
		float ballsize = 2.8125f * size;
		float massbilles = 0.04f * size;
		Transform curtrans = scRouge.transform;
		curtrans.localScale = scOrange.transform.localScale = curtrans.localScale = new Vector3(ballsize, ballsize, 1);
		scRouge.GetComponent<Rigidbody2D>().mass = scOrange.GetComponent<Rigidbody2D>().mass = curtrans.GetComponent<Rigidbody2D>().mass = massbilles;
		ControllerAct.diff.DisableHint();
	}

	void SmallWhite(float size) {
		float ballsize = 2.8125f * size;
		float massbilles = 0.04f * size;
		scBlanche.transform.localScale = new Vector3(ballsize, ballsize, 1);
		scBlanche.GetComponent<Rigidbody2D>().mass = massbilles;
		ControllerAct.diff.DisableHint();
	}

	void SameForce(Vector3 force) {
		scRouge.GetComponent<Rigidbody2D>().AddForce(force);
		scOrange.GetComponent<Rigidbody2D>().AddForce(force);
	}

	void OppositeForce(Vector3 force) {
		scRouge.GetComponent<Rigidbody2D>().AddForce(-force);
		scOrange.GetComponent<Rigidbody2D>().AddForce(-force);
	}

	/// <summary>
	/// Fires on the first border touch; it unhooks from all four borders so it runs only once, then
	/// shows the coloured balls again.
	/// </summary>
	void Invisible() {
		scRight.OnTouchBord -= Invisible;
		scBottom.OnTouchBord -= Invisible;
		scTop.OnTouchBord -= Invisible;
		scLeft.OnTouchBord -= Invisible;
		scOrange.gameObject.SetActive(true);
		scRouge.gameObject.SetActive(true);
	}

	/// <summary>
	/// Every cushion hit by the white ball reshapes the table at random.
	/// </summary>
	void Deforme() {
		TableGenerator.diff.RandomizeTable();
	}

	/// <summary>
	/// On the first sling of the tutorial the coloured balls start InfiniteAround, the handler
	/// removes itself, and the prompt changes to the "tuto1" text.
	/// </summary>
	void Tuto() {
		scRouge.InfiniteAround();
		scOrange.InfiniteAround();
		ControllerAct.diff.OnSling -= Tuto;

		tuto.transform.FindChild("tuto").gameObject.SetActive(false);
		TextMesh texte = tuto.GetComponentInChildren<TextMesh>();
		SpeechAct.diff.SetSpecialFont(texte);
		texte.text = SpeechAct.diff.GetUIText("tuto1", 0);
	}

	/// <summary>
	/// Hides the tutorial four seconds later.
	/// </summary>
	void KillTuto() {
		OnInit -= KillTuto;
		StartCoroutine("DoKillTuto");
	}

	IEnumerator DoKillTuto() {
		yield return new WaitForSeconds(4);
		tuto.SetActive(false);
	}

	void Tuto2() {
		
		StartCoroutine("EffectTuto");
	}

	/// <summary>
	/// One frame after the shot, sets the white ball's speed to 150 along its current direction. If
	/// the run is still going, time is slowed towards 0.4 over 21 frames and the hint appears at
	/// frame 10. It then waits for OnEffect. Time.timeScale goes back to 1 if the run ends early.
	/// </summary>
	IEnumerator EffectTuto() {
		yield return 0;
		scBlanche.GetComponent<Rigidbody2D>().velocity = scBlanche.GetComponent<Rigidbody2D>().velocity.normalized * 150;
		if(diff.isRunning == false) {
			yield break;
		}
		ControllerAct.diff.OnShot -= Tuto2;
		Time.timeScale = 0.8f;
		float t = 0;

		while(t < 21) {
			t++;
			Time.timeScale = Mathf.Lerp(Time.timeScale, 0.4f,t/20);
			if(t == 10) {
				tuto2.transform.FindChild("tuto").gameObject.SetActive(true);
			}
			yield return 0;
			if(diff.isRunning == false) {
				Time.timeScale = 1;
				yield break;
			}
		}
	
		ControllerAct.diff.OnEffect += BackInTime;
	}

	void BackInTime() {
		ControllerAct.diff.OnEffect -= BackInTime;
		StartCoroutine("EffectTutoEnd");
	}

	/// <summary>
	/// Brings timeScale back from 0.01 to 1 over about 20 frames (Lerp clamps t/20 above 1), clears
	/// the forced positions, then hides the tutorial after 1.5 seconds of scaled time.
	/// </summary>
	IEnumerator EffectTutoEnd() {
		float t = 0;

		while(t < 21) {
			t++;
			Time.timeScale = Mathf.Lerp(0.01f, 1, t/20);
			yield return 0;
		}

		scBlanche.forceRepos = scRouge.forceRepos = scOrange.forceRepos = new Vector3(0,0,0);
		yield return new WaitForSeconds(1.5f);
		tuto2.SetActive(false);
	}

	/// <summary>
	/// Fixed table settings for levels 1 to 9; any other id does nothing.
	/// </summary>
	private void StartShape(int id) {
		switch(id) {
			case 1 :
				TableGenerator.diff.ForceTable(new Table(0,1,0.12f,0.44f,0.6f,Schematic.deform));
				break;
			case 2 :
				TableGenerator.diff.ForceTable(new Table(0,0.46f,0.17f,0.93f,0.878f,Schematic.geometrique));
				break;
			case 3 :
				TableGenerator.diff.ForceTable(new Table(0,0.22f,0.09f,0.89f,0.67f,Schematic.eclate));
				break;
			case 4 :
				TableGenerator.diff.ForceTable(new Table(0,0.2f,0.12f,0.17f,0.53f,Schematic.gaps));
				break;
			case 5 :
				TableGenerator.diff.ForceTable(new Table(0,0,0,0,0.7f,Schematic.cercle));
				break;
			case 6 :
				TableGenerator.diff.ForceTable(new Table(0,0.83f,0.3f,0.29f,0.8f,Schematic.gapscercle));
				break;
			case 7 :
				TableGenerator.diff.ForceTable(new Table(0.29f,1,0.27f,0.9f,0.2f,Schematic.mixing));
				break;
			case 8 :
				TableGenerator.diff.ForceTable(new Table(0f,0.49f,0.155f,0.044f,0.16f,Schematic.cercle));
				break;
			case 9 :
				TableGenerator.diff.ForceTable(new Table(0,0.0f,0.93f,0.27f,0.1f,Schematic.mixing));
				break;
		} 

	}

	/// <summary>
	/// A tap that is never dragged counts as a tap on the spot; tapRelease then opens the pause
	/// screen.
	/// </summary>
	public override bool tapDown(Vector3 pos) {
		tapOnSpot = true;

		return false;
	}

	public override bool tapDragStart(Vector3 pos) {
		tapOnSpot = false;
		return base.tapDragStart(pos);
	}

	public override void tapRelease(Vector3 pos) {
		if(tapOnSpot) {
			tapOnSpot = false;
			PauseGame();
		}
	}

	/// <summary>
	/// Same screen as End with the trailing flag set to true; the score and the autosave keep
	/// going.
	/// </summary>
	void PauseGame() {
		endScreen.SetActive(true);
		endScreen.GetComponent<EndScreen>().Init(score, id, nbshots, mode, cityTxt.text, true);
	}

	/// <summary>
	/// isPause holds DelayInsane back until MenuOff.
	/// </summary>
	public void MenuOn() {
		tuto3.SetActive(false);
		isPause = true;
	}

	public void MenuOff() {
		isPause = false;
	}

	/// <summary>
	/// All HUD texts get the given colour darkened 30% towards black.
	/// </summary>
	public void PaintText(Color col) {
		Color smoky = Color.Lerp(col, Color.black, 0.3f);
		nbtableTxt.color = compteurTxt.color = cityTxt.color = scoreTxt.color = smoky;
	}

	public void GoToNextCity() {
		StartCoroutine("DoGoToNextCity");
	}

	/// <summary>
	/// After one second, wins a level every 0.1 s until it reaches a special level with id above
	/// 10. StopRun clears isSpecial through CloseSpecials, so only a later OpenSpecials call for
	/// the new level can set it again.
	/// </summary>
	IEnumerator DoGoToNextCity() {
		yield return new WaitForSeconds(1);
		while(true) {
			StopRun(false);
			yield return new WaitForSeconds(0.1f);
			if(isSpecial && id > 10) {
				yield break;
			}
		}
	}
}
