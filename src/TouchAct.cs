/*
 * Routes mouse and touch input to TapAct targets and drives scene-wide effects. Awake stores the
 * instance in the static diff. Each frame Update hit-tests a new press through GetObjectAtPos,
 * then starts a coroutine that follows that press until release. The coroutine calls the target's
 * callbacks in order: down, then either drag start, drag and drag stop, or release. Before each
 * step it offers the step to the matching disrupt event. The same class also broadcasts pause and
 * menu messages, reloads scenes behind a spinner, shakes and zooms the camera, and clears saved
 * progress.
 */
#pragma warning disable 618
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class TouchAct : MonoBehaviour
{

	public enum support
	{
		mouse,
		touch,
		controller,

	}

	public enum gameState
	{
	asleep,
		dead,
		inactive,
		live,
		creating,
	}
	
	public GameObject Spinner;
	
	public bool isUIOnly;
	public bool isOptionOnly;
	public bool displayNb;
	public bool isRetrying;
	public bool forceCurtain;
	public bool pause;
	private bool isDraging;
	public bool has2Touch;
	private float dist2touch;
	private bool isEnlarging;
	private Vector3 touch0;
	private Vector3 touch1;
	private int activeTouch;
	private bool isMonitoringAxis;
	private bool isMonitoringAxisR;
	[HideInInspector]
	public Transform touched;
	private Transform dblTouched;
	private Transform othTouched;
	
	private float DoubleClickTime = 0.2f;
	private bool hasUp = true;
	[HideInInspector]
	public Transform crossed;
	private bool isUp = true;
	[HideInInspector]
	public Vector3 onepos = Vector3.zero;
	[HideInInspector]
	public Vector3 secondpos = Vector3.zero;
	[HideInInspector]
	public Vector3 downpos = Vector3.zero;
	[HideInInspector]
	public Vector3 uppos = Vector3.zero;
	private Vector3 spos;
	private Transform fusionCand;
	
	
	private GameObject dialog;
	
	
	private float lastmenu;
	[HideInInspector]
	public static bool isClicked = false;
	[HideInInspector]
	public bool breakTap;
	[HideInInspector]
	public Vector3 lastPoint;
	[HideInInspector]
	public Vector3 lastPointUp;
	private float lastTouch;

	public GameObject virusPrefab;

	public bool isNotStory;

	public support curSupport;

	public AudioSource enviroSound;

	public GameObject prefabText;

	public List<Color> campColors = new List<Color>();
	

	private	float timeLevel;
	
	public bool noTouchGreen = true;

	public string victoryText = "Victory !";
	public bool triggerCond = true;
	public bool is1player = true;

	public int[] nbVirus = new int[4];
	public int[] nbVirusCo = new int[4];
	[HideInInspector]
	public GameObject[] textVirus = new GameObject[4];
	

	[HideInInspector]
	public int limite = 100;
	GameObject[] ObjectPool = new GameObject[200];

	private int indexPool;

	[HideInInspector]
	public static TouchAct diff = null;

	public gameState state;

	public LayerMask rayLayer;
	public LayerMask rayUILayer;
	public LayerMask rayOptionsLayer;

	private Dictionary<Transform,Vector3> fusionCandidate = new Dictionary<Transform,Vector3>();

	/// <summary>
	/// Hooks that see input before the touched TapAct does; for the Func variants, a true return
	/// swallows that step so the target callback is skipped.
	/// </summary>
	public event Action<Transform> disruptOut;
	public event Action<Transform> disruptIn;
	public event Action<Transform> disruptLong;
	public event Func<Transform,bool> disruptRelease;
	public event Action<Transform> disruptDouble;
	public event Func<Transform,bool> disruptDown;
	public event Func<Transform,bool> disruptDragStart;
	public event Func<Vector3,bool> disruptDragStop;
	public event Func<Vector3,bool> disruptDrag;
	public event Action<Transform> disruptSlide;
	public event Action disruptMin;

	void Awake () 
	{
		// The static diff is how other scripts reach the most recently awoken instance.
		diff = this;

		// Touch is only the default; a saved "support" preference replaces it in Start.
		curSupport = support.touch;
	}
	
	void Start () 
	{
		if(SocialAct.diff == null)
		{
			Instantiate(Resources.Load<GameObject>("system/social"), transform.position, Quaternion.identity);
		}

		if(PlayerPrefs.HasKey("support"))
		{
			// The stored int maps onto the enum order (0 mouse, 1 touch, 2 controller); controller
			// hits the default branches of Update, GetPos and ForceMonitor, so no pointer input is
			// handled.
			curSupport = (support)PlayerPrefs.GetInt("support");
		}

		// An inactive scene keeps its state and skips music setup; MainStart or Resume make it
		// live later.
		if(state == gameState.inactive)
		{
			return;
		}
		state = gameState.live;
		
		SetSound();
	}

	public void SetSound()
	{
		if(JukeBox.diff) JukeBox.diff.Remove();
		int music = 0;
		// PlayerPrefs.GetInt returns 0 for a missing key, so an unset preference counts as on.
		// With music -1 and sfx 0 the result is 2 and the silent box loads; with both -1 the
		// result is 0, and nothing loads unless ScoreAct.diff is null.
		if(PlayerPrefs.GetInt("music") != -1) music = 1;
		else if(PlayerPrefs.GetInt("sfx") != -1) music = 2;

		if(music == 2 || ScoreAct.diff == null)
		{
			Instantiate((GameObject)Resources.Load("system/nomusicbox", typeof(GameObject))
			            	,new Vector3(0,0,0),Quaternion.identity);
		}
		
		else if(music == 1) 
		{
			// The prefab path takes the current score mode as a suffix, so each mode needs its own
			// jukebox resource.
			string juke = "system/jukebox"+ ScoreAct.diff.mode.ToString();
			Instantiate((GameObject)Resources.Load(juke, typeof(GameObject))
			            	,new Vector3(0,0,0),Quaternion.identity);
		}
	}


	public void PlaySound(string son)
	{
		// The clip is loaded from Resources on every call and replaces whatever enviroSound was
		// playing.
		enviroSound.clip = Resources.Load<AudioClip>("sons/"+son);
		enviroSound.Play();
	}
	
	/// <summary>
	/// UnPause only moves asleep to live; YieldLive then forces live one frame later from any
	/// state, so input handled this frame still sees the earlier state.
	/// </summary>
	public void MainStart()
	{
		timeLevel = Time.time;

		UnPause();
		
		StartCoroutine(YieldLive());
	}

	IEnumerator YieldLive()
	{
		yield return 0;
		state = gameState.live;
	}
	
	public void Resume()
	{
		state = gameState.live;
	}

	/// <summary>
	/// The argument is ignored and the result is always true; this Transform-to-bool shape matches
	/// the Func&lt;Transform,bool&gt; disrupt events.
	/// </summary>
	public bool Reload(Transform nu)
	{
		PlayerPrefs.SetInt("retry",1);
		
		LoadGame(Application.loadedLevelName);
		return true;
	}
	
	/// <summary>
	/// Builds the counter text for one camp and pins it by viewport position: 0 top-left, 1
	/// top-right, 2 bottom-left, 3 bottom-right, each inset 10 pixels, and 4 centred. The text is
	/// then tinted with campColors[camp], so that list needs an entry for every camp used.
	/// </summary>
	private void CreateTexteVirus(int camp)
	{
		textVirus[camp] = (GameObject)Instantiate(prefabText);
		GUIText text = textVirus[camp].GetComponent<GUIText>();
		switch(camp)
		{
		case 0:
			text.pixelOffset = new Vector2(10, -10);
			text.transform.position = new Vector3(0,1,0);
			text.anchor = TextAnchor.UpperLeft;
			text.alignment = TextAlignment.Left;
			break;
		case 1:
			text.pixelOffset = new Vector2(-10,-10);
			text.transform.position = new Vector3(1,1,0);
			text.anchor = TextAnchor.UpperRight;
			text.alignment = TextAlignment.Right;
			break;
		case 2:
			text.pixelOffset = new Vector2(10,10);
			text.transform.position = new Vector3(0,0,0);
			text.anchor = TextAnchor.LowerLeft;
			text.alignment = TextAlignment.Left;
			break;
		case 3:
			text.pixelOffset = new Vector2(-10,10);
			text.transform.position = new Vector3(1,0,0);
			text.anchor = TextAnchor.LowerRight;
			text.alignment = TextAlignment.Right;
			break;
		case 4:
			text.pixelOffset = new Vector2(0,0);
			text.transform.position = new Vector3(0.5f,0.5f,0);
			text.anchor = TextAnchor.MiddleCenter;
			text.alignment = TextAlignment.Center;
			break;
		}


		text.material.color = campColors[camp];
	}

	//MONITOR MOUSE
	IEnumerator MonitorMouse (Transform cible, Vector3 firstpos, bool isRight)
	{
		// Follows one mouse press; isRight selects button 1 and the tap2 callbacks instead of
		// button 0 and the tap ones.
		TapAct stCi = cible.GetComponent<TapAct>();
		
		bool disrupt = false;
		if(disruptDown != null && breakTap == false)
			disrupt = disruptDown(cible);

		// breakTap skips disruptDown for exactly one press and is cleared here.
		if(breakTap) breakTap = false;

		if(cible && !disrupt)
		{
			if(isRight)
			{
				stCi.tap2Down(firstpos);
			}
			else 	
			{
				stCi.tapDown(firstpos);
			}
		}
		

		bool isDragCandidate = true;
		bool isDraging = false;
		float t = 0;
		int butnum = isRight? 1 : 0;
		// The loop runs once per frame while the button is held. The drag decision is made once:
		// on the first frame the pointer is more than 0.1 squared world units (about 0.32 units)
		// from firstpos. If neither disruptDragStart nor the target's drag start returns true, the
		// press stays a click and later movement is ignored.
		while(Input.GetMouseButton(butnum))
		{
			Vector3 curpos = MousePos();
			
			if(isDragCandidate)
			{
				if((Vector3.SqrMagnitude(firstpos - curpos) > .1f))
				{
					isDraging = false;			
					if(disruptDragStart != null)
						isDraging = disruptDragStart(cible);
					if(!isDraging)
					{
						if(isRight)
						{
							isDraging = stCi.tap2DragStart(curpos);
						}
						else
						{					
							isDraging = stCi.tapDragStart(curpos);
						}
					}
					isDragCandidate =false;
				}
			}
			
			else if(isDraging)
			{
				Transform crossed = GetObjectAtPos(curpos,"none");

				disrupt = false;
				if(disruptDrag != null)
					disrupt = disruptDrag(curpos);
				if(!disrupt)
				{
					if(isRight)
					{
						stCi.tap2Drag(curpos);
					}
					else
					{
						stCi.tapDrag(curpos);
					}
				}
				
			}
			
			t += Time.deltaTime;
			
			yield return 0;
			
		}
		
		// Exactly one closing call is made: drag stop if a drag began, otherwise release.
		Vector3 lastpos = MousePos();
		
		if(isDraging)
		{
			disrupt = false;
			if(disruptDragStop != null)
				disrupt = disruptDragStop(lastpos);
			if(!disrupt)
			{
				if(isRight)
				{
					stCi.tap2DragStop(lastpos);
				}
				else
				{
					stCi.tapDragStop(lastpos);
				}
			}
		}
		else
		{
			disrupt = false;
			if(disruptRelease != null)
				disrupt = disruptRelease(cible);
			if(!disrupt)
			{
				if(isRight)
				{
					stCi.tap2Release(lastpos);
				}
				else
				{
					stCi.tapRelease(lastpos);
				}
			}
		}
		
		
	}

	public Vector3 MousePos()
	{
		// The depth is the camera's distance to z=0. For a camera at z -10 the depth is 10, so the
		// point lands on the z=0 plane.
		Vector3 mousepos = new Vector3(Input.mousePosition.x, Input.mousePosition.y,
		                               -Camera.main.transform.position.z); 
		mousepos = Camera.main.ScreenToWorldPoint(mousepos);
		return mousepos;
	}

	public Vector3 GetPos()
	{
		// Controller support has no pointer, so it reports the origin.
		switch(curSupport)
		{
		case support.mouse:
			return MousePos();
		case support.touch:
			return TouchPos();
		default:
			return Vector3.zero;
		}
	}
	

	IEnumerator MonitorTouch (Transform cible)
	{
		// Follows the first finger only and always uses the tap callbacks, never the tap2 ones.
		TapAct stCi = cible.GetComponent<TapAct>();
		
		Touch touch = Input.GetTouch(0);
		Vector3 firstpos = TouchPos(touch);
		Vector3 realfirstpos = TouchPos(touch,false); //normal
		
		bool disrupt = false;
		if(disruptDown != null && breakTap == false)
			disrupt = disruptDown(cible);
		
		if(breakTap) breakTap = false;
		
		if(cible && !disrupt)
		{
			stCi.tapDown(firstpos);
			
		}
		
		bool isDraging = false;
		bool isDragCandidate = true;
		float t =0;
		// touch is re-read each frame, so the loop ends when finger 0 is lifted or cancelled.
		while(touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
		{
			touch = Input.GetTouch(0);
			Vector3 curpos = TouchPos(touch);
			Vector3 realcurpos = TouchPos(touch,false);
			
			if(isDragCandidate)
			{
				// The drag threshold is measured on raw screen positions, so it does not depend on
				// camera zoom. 700 squared pixels is about 26.5 pixels of travel.
				if((Vector3.SqrMagnitude(realfirstpos - realcurpos) > 700))
				{
					isDraging = false;
					
					if(disruptDragStart != null)
						isDraging = disruptDragStart(cible);
					if(!isDraging)
						isDraging = stCi.tapDragStart(curpos);
					isDragCandidate =false;
				}
			}
			
			else if(isDraging)
			{
				Transform crossed = GetObjectAtPos(curpos,"none");
				
				disrupt = false;
				if(disruptDrag != null)
					disrupt = disruptDrag(curpos);
				if(!disrupt)
					stCi.tapDrag(curpos);
				
			}
			
			t += Time.deltaTime;
			
			yield return 0;
			
		}

		Vector3 lastpos = TouchPos(touch);
		
		if(isDraging)
		{
			disrupt = false;
			if(disruptDragStop != null)
				disrupt = disruptDragStop(lastpos);
			if(!disrupt)
				stCi.tapDragStop(lastpos);
		}
		else
		{
			disrupt = false;
			if(disruptRelease != null)
				disrupt = disruptRelease(cible);
			if(!disrupt)
			{
				stCi.tapRelease(lastpos);
			}
		}
		
		
		
	}
	//MONITOR 2 TOUCH
	IEnumerator Monitor2Touch (Transform cible)
	{
		// Treats two fingers as one gesture. Centre is their midpoint and spread is their
		// distance; fingers at (0,0) and (4,0) give centre (2,0) and spread 4.
		Touch touch = Input.GetTouch(1);
		Touch touch0 = Input.GetTouch(0);
		
		Vector3 inipos = TouchPos(touch);
		Vector3 inipos0 = TouchPos(touch0);
		
		Vector3 curpos = inipos;
		Vector3 curpos0 = inipos0;

		
		Vector3 firstpos = ((inipos-inipos0) / 2) + inipos0;
		float firstecart = Vector3.Magnitude(inipos - inipos0);
		float lastecart = firstecart;

		Vector3 curcenter = firstpos; 
		
		// The hit under finger 0 decides the gesture; with no hit the coroutine ends before
		// calling anything.
		Transform touchee = GetObjectAtPos(inipos0,"none");

		if(!touchee) 
			yield break;
		
		if(touchee == transform)
			cible = transform;

		TapAct stCi = cible.GetComponent<TapAct>();

		bool disrupt = false;

		if(breakTap) breakTap = false;
		
		if(cible && !disrupt)
			if(stCi.tapDown2(touchee,inipos,inipos0))
			{
			}
		
		float t = 0;

		bool isDraging = false;
		bool isDragCandidate = true;
		// The gesture ends as soon as the touch count is not exactly 2.
		while(Input.touchCount == 2)
		{
			touch = Input.GetTouch(1);
			touch0 = Input.GetTouch(0);
			
			curpos = TouchPos(touch);
			curpos0 = TouchPos(touch0);

			curcenter = ((curpos-curpos0) / 2) + curpos0;

			if(isDragCandidate)
			{
				// Panning needs both the centre moved more than sqrt(60), about 7.7 world units,
				// and more than 0.2 seconds elapsed.
				if((Vector3.SqrMagnitude(firstpos - curcenter)  > 60f) && t > 0.2f)
				{
					isDraging = false;
					
					if(!isDraging)
						isDraging = stCi.tap2DragStart(curcenter);
					isDragCandidate =false;
				}
			}
			
			else if(isDraging)
			{
				disrupt = false;
				if(!disrupt)
					stCi.tap2Drag(curcenter);
			}



			float curecart = Vector3.Magnitude(curpos - curpos0);
			// Any spread change reports the new and previous spread. After 0.4 seconds a spread
			// change also marks the gesture as dragging, so it ends with tap2DragStop instead of
			// tapRelease2.
			if(curecart < lastecart || curecart > lastecart)
			{
				stCi.tapEnlarge(curecart,lastecart);

				if(!isDraging && t > 0.4f)
				{
					isDraging = true;

				}

			}

			lastecart = curecart;

			t += Time.deltaTime;
			
			yield return 0;
			
		}

		if(isDraging)
		{
			stCi.tap2DragStop(curcenter);
		}
		else
		{
			stCi.tapRelease2(touchee,curpos,curpos0);
		}
		

	}

	public Vector3 MousePos(bool world)
	{
		// With world false this returns raw screen pixels.
		if(!world) return Input.mousePosition;
		Vector3 mousepos = new Vector3(Input.mousePosition.x, Input.mousePosition.y,
		                               -Camera.main.transform.position.z); 
		mousepos = Camera.main.ScreenToWorldPoint(mousepos);
		return mousepos;
	}
	
	Vector3 TouchPos(Touch touch, bool world = true)
	{
		// Unlike MousePos, the world result is flattened to z=0.
		if(!world) return touch.position;
		Vector3 touchpos = new Vector3(touch.position.x, touch.position.y,
		                               -Camera.main.transform.position.z); 
		touchpos = Camera.main.ScreenToWorldPoint(touchpos);
		return new Vector3(touchpos.x,touchpos.y,0);
	}

	Vector3 TouchPos()
	{
		return TouchPos(Input.GetTouch(0));
	}
	
	/// <summary>
	/// Starts following a press on a given target without a hit test. Touch also runs MonitorMouse,
	/// so its end is detected through Input.GetMouseButton.
	/// </summary>
	public void ForceMonitor(Transform target, bool isRight)
	{
		
		switch(curSupport)
		{
		case support.mouse: 
			onepos = MousePos();
			StartCoroutine(MonitorMouse(target,onepos,isRight));
			break;
		case support.touch:
			onepos = TouchPos(Input.touches[0]);
			StartCoroutine(MonitorMouse(target,onepos,isRight));
			break;
		default:
			break;
		}

	}
	
	void Update ()
	{
		// Releasing R reloads the scene and skips this frame's input handling.
		if(Input.GetKeyUp(KeyCode.R))
		{
			Reload(null);
			return;
		}



		switch(curSupport)
		{
		case support.mouse: //WITH MOUSE
			onepos = MousePos();
			
			// A left press wins over a right press in the same frame.
			if(Input.GetMouseButtonDown(0))
			{
				touched = GetObjectAtPos(onepos,"down");
				if(touched)
				{
					StartCoroutine(MonitorMouse(touched,onepos,false));
				}
			}
			else if(Input.GetMouseButtonDown(1))
			{
				
				touched = GetObjectAtPos(onepos,"down");
				if(touched)
				{
					StartCoroutine(MonitorMouse(touched,onepos,true));
				}
			}
			break;

		case support.touch: //WITH TOUCH

			// Only a single finger in its Began phase starts monitoring; frames with two or more
			// touches start nothing here.
			if(Input.touchCount == 0)
				return;


			if(Input.touchCount == 1)
			{
				Touch touch = Input.touches[0];
				
				if(touch.phase == TouchPhase.Began)
				{
					onepos = TouchPos(touch);
					
					touched = GetObjectAtPos(onepos,"down");

					if(touched)
					{
						// Started by name, so the coroutine can also be stopped by name.
						StartCoroutine("MonitorTouch",touched);
						lastTouch = Time.realtimeSinceStartup;
					}
					return;
				}
				
			}
			break;
		default:
			break;
		}
		
	}
	
	
	Transform GetObjectAtPos(Vector3 pos, string lastpo)
	{
		// The options layer takes priority over the UI layer, which takes priority over the game
		// layer.
		LayerMask lay = isOptionOnly? rayOptionsLayer : isUIOnly? rayUILayer : rayLayer;
		return GetObjectAtPos(pos,lastpo,lay);
	}

	Transform GetObjectAtPos(Vector3 pos, string lastpo, LayerMask layer)
	{
		// "down" and "up" record the query position, and the hit point when a TapAct is hit;
		// "none" records nothing.
		if(lastpo == "down") downpos = pos;
		else if(lastpo == "up") uppos = pos;
		
		Transform ret = null;
		
		// The first hit carrying a TapAct returns at once. A hit tagged MainCamera is only kept as
		// a fallback, and a later camera hit replaces an earlier one.
		foreach(RaycastHit2D hit in Physics2D.RaycastAll(pos,Vector3.forward * 100,5000,layer)) 
		{
			if(hit.transform.tag == "MainCamera") 
			{
				ret = hit.transform;
			}
			else if(hit.transform.GetComponent<TapAct>())
			{
				ret = hit.transform;
				
				if(lastpo == "down")
					lastPoint = hit.point;
				else if(lastpo == "up")
					lastPointUp = hit.point;

				return ret;
			}
		}

		if(ret) return ret;
		
		// A press that hits nothing raises disruptRelease with this transform before returning
		// null.
		if(disruptRelease != null)
			disruptRelease(transform);

		return null;
		
	}

	public void CamShake(float speed, Vector3 dir)
	{
		StartCoroutine(ShakeShake(speed,dir));
	}

	IEnumerator ShakeShake(float speed, Vector3 dir)
	{
		float ind = 0;
		// Strength scales with speed and is capped at 5; speed 500000 gives 0.6*5 = 3.
		float force = Mathf.Clamp(0.6f * speed/100000f, 0 , 5);

		Vector3 ndir = -dir.normalized;
		while(ind < 0.4f)
		{
			ind+=0.1f;

			// The position is set absolutely at z -10, away from dir. Strength flips sign and
			// shrinks by 0.6 each tenth of a second (3, -1.8, 1.08, -0.648), then the camera
			// returns to (0,0,-10).
			transform.position = ndir * force - Vector3.forward * 10;
			force *= -0.6f;
			yield return new WaitForSeconds(0.1f);
		}
		transform.position = new Vector3(0,0,-10);


	}


	public void JuicyZoom()
	{
		StopCoroutine("Zooming");
		StartCoroutine("Zooming");
	}

	IEnumerator Zooming()
	{
		float t=0;
		float camsize = 30;
	
		Camera cam = GetComponent<Camera>();
		while(t < 1)
		{
			// The curve equals 0.5 - 0.5*cos(2πt): 0 at t=0, 1 at t=0.5 and 0 again at t=1. Time
			// scale dips to 0.4 and orthographic size goes from 30 to 26 and back.
			float sin = .5f + Mathf.Cos( Mathf.PI + t * 2* Mathf.PI)*0.5f;

			Time.timeScale = 1 - 0.6f*sin;
			cam.orthographicSize = camsize - sin*4f;

			// deltaTime is scaled by the slowed timeScale, so the effect lasts longer than one
			// real second.
			t+= Time.deltaTime;

			yield return 0;

		}
		cam.orthographicSize = camsize;
		Time.timeScale = 1;
	}

	//WALLPAPER
	public event Action<Texture2D> OnPost;
	/// <summary>
	/// Only while OnPost has subscribers, each rendered frame is read into a new full-screen RGB24
	/// texture and passed to them.
	/// </summary>
	void OnPostRender()
	{
		if(OnPost != null)
		{
			Texture2D image = new Texture2D(Screen.width,Screen.height,TextureFormat.RGB24,false);
			image.ReadPixels(new Rect(0,0,Screen.width,Screen.height),0,0);
			image.Apply();
			OnPost(image);
		}
	}

	public void LoadGame(string scene)
	{
		if(ShareBut.diff != null)
		{
			ShareBut.diff.Hide();
		}


		// The spinner stays visible until the new scene replaces this one. DoSpin is restarted, so
		// repeated calls load only the most recent scene.
		Spinner.SetActive(true);
		StopCoroutine("DoSpin");
		StartCoroutine("DoSpin",scene);


	}


	IEnumerator DoSpin(string scene)
	{
		// Waits a fixed second so the spinner can show before the asynchronous load begins.
		yield return new WaitForSeconds(1);
		AsyncOperation async = Application.LoadLevelAsync(scene); 
		yield return async;
	}

	public void ResetPlay()
	{
		// A missing "mode" key gives 0, which clears only the "mode" key itself.
		ResetPlay(PlayerPrefs.GetInt("mode"));

	}
	
	/// <summary>
	/// Progress keys are suffixed with the mode number; mode 2 clears "score2", "level2" and the
	/// rest. Modes of 0 or less leave per-mode keys alone.
	/// </summary>
	public void ResetPlay(int mode)
	{
		if(mode > 0)
		{
			PlayerPrefs.DeleteKey("score"+mode.ToString());
			PlayerPrefs.DeleteKey("level"+mode.ToString());
			PlayerPrefs.DeleteKey("plus"+mode.ToString());
			PlayerPrefs.DeleteKey("shots"+mode.ToString());
			PlayerPrefs.DeleteKey("slots"+mode.ToString());
			PlayerPrefs.DeleteKey("billes"+mode.ToString());
			PlayerPrefs.DeleteKey("blanche"+mode.ToString());
			PlayerPrefs.DeleteKey("orange"+mode.ToString());
			PlayerPrefs.DeleteKey("rouge"+mode.ToString());
		}
		
		PlayerPrefs.DeleteKey("mode");
	}

	public void SetAmbientLight(Color col)
	{
		StopCoroutine("MoveAmbient");
		StartCoroutine("MoveAmbient", col);
	}

	/// <summary>
	/// Eases toward col by 3*deltaTime of the remaining gap per frame for about a second. At 60 fps
	/// that is about 5% per frame, so the colour may stop short of col exactly.
	/// </summary>
	IEnumerator MoveAmbient(Color col)
	{
		float t=0;
		while(t < 1)
		{
			t+=Time.deltaTime;
			RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight,col,Time.deltaTime * 3);
			yield return 0;
		}
	}

	public void SwitchPause()
	{
		if(pause)
		{
			UnPause();
		}
		else
		{
			// isUIOnly is passed through, so pausing keeps the current UI-only setting.
			Pause(isUIOnly);
		}
	}



	public void Pause(bool uionly)
	{
		if(uionly)
		{
			isUIOnly = true;
		}
		// Only a live scene goes asleep, and UnPause only wakes an asleep one; inactive, dead and
		// creating states are left alone.
		if(state == gameState.live) state = gameState.asleep;
		pause = true;

		GameObject[] all =  (GameObject[])
			FindObjectsOfType(typeof(GameObject));
		
		foreach(GameObject s in all)
		{			
			// Every GameObject in the scene is sent the message; objects without a handler are
			// skipped silently.
			s.SendMessage("OnPause",SendMessageOptions.DontRequireReceiver);
		}

		ParticleSystem[] allPart =  (ParticleSystem[])
			FindObjectsOfType(typeof(ParticleSystem));

		foreach(ParticleSystem p in allPart)
		{
			p.Pause();
		}
	}
	

	public void UnPause(bool uionly = false)
	{
		// Calling with no argument clears UI-only mode.
		isUIOnly = uionly;

		if(state == gameState.asleep) state = gameState.live;
		pause = false;

		GameObject[] all =  (GameObject[])
			FindObjectsOfType(typeof(GameObject));
		
		foreach(GameObject s in all)
		{
			s.SendMessage("OnUnPause",SendMessageOptions.DontRequireReceiver);
		}

		ParticleSystem[] allPart =  (ParticleSystem[])
			FindObjectsOfType(typeof(ParticleSystem));
		
		foreach(ParticleSystem p in allPart)
		{
			p.Play();
		}
	}

	public void OpenMenu(bool uionly = true)
	{
		// Unlike Pause, opening or closing the menu changes neither state nor pause; it only
		// broadcasts and toggles particles.
		if(uionly)
		{
			isUIOnly = true;
		}

		GameObject[] all =  (GameObject[])
			FindObjectsOfType(typeof(GameObject));
		
		foreach(GameObject s in all)
		{			
			s.SendMessage("MenuOn",SendMessageOptions.DontRequireReceiver);
		}
		
		ParticleSystem[] allPart =  (ParticleSystem[])
			FindObjectsOfType(typeof(ParticleSystem));
		
		foreach(ParticleSystem p in allPart)
		{
			p.Pause();
		}

		if(JukeBox.diff)
			JukeBox.diff.PlayClip("openm",0);
	}

	public void CloseMenu(bool uionly = false)
	{
		isUIOnly = uionly;

		GameObject[] all =  (GameObject[])
			FindObjectsOfType(typeof(GameObject));
		
		foreach(GameObject s in all)
		{			
			s.SendMessage("MenuOff",SendMessageOptions.DontRequireReceiver);
		}
		
		ParticleSystem[] allPart =  (ParticleSystem[])
			FindObjectsOfType(typeof(ParticleSystem));
		
		foreach(ParticleSystem p in allPart)
		{
			p.Play();
		}

		if(JukeBox.diff)
			JukeBox.diff.PlayClip("closem",0);
	}

	public void PaintVertex(Transform targ, Color color)
	{
		MeshFilter mf = targ.GetComponent<MeshFilter>();
		// Every vertex gets the same colour; the target needs a MeshFilter.
		Color[] colors = new Color[mf.mesh.vertexCount];
		for(int i = 0; i < mf.mesh.vertexCount; i++)
		{ colors[i] = color; }
		mf.mesh.colors = colors;

	}

}
