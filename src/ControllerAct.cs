/*
 * Turns drag gestures into shots for up to three balls. A drag start shows an arrow for each
 * enabled ball, drags move the arrows toward a smoothed pointer position, and the release launches
 * every enabled ball with a force proportional to the drag. While the player aims, the Shooting
 * coroutine runs every frame: it casts the ball's circle along the aim and places markers on the
 * first hit and one predicted bounce. oripos, lastpos and modif are shared by the drag handlers
 * and that coroutine. DoAutoMode plays random shots on its own.
 */
using UnityEngine;
using System.Collections;

public class ControllerAct : TapAct {
	public GameObject[] fleche;
	public Transform[] ligne;
	public Transform[] tete;
	public BilleAct[] billeSc;
	/// <summary>
	/// Press point; both the arrows and the shot force are measured from it.
	/// </summary>
	private Vector3 oripos;
	private bool isTransparent=false;
	public AudioClip launch;
	/// <summary>
	/// Static instance, assigned in Start.
	/// </summary>
	public static ControllerAct diff;
	public System.Action OnShot;
	public System.Action OnEffect;
	public System.Action OnSling;

	public LineRenderer line;
	public LineRenderer line2;
	public GameObject impact1;
	public GameObject impact2;
	public GameObject silhouette;

	public Color colOrange;
	public Color colBlanche;
	public Color colRouge;
	public Color colBleu;

	/// <summary>
	/// Squared aim speed divided by 600, used as the prediction cast length; reset to 0 whenever
	/// prediction stops.
	/// </summary>
	public float dist=0;
	/// <summary>
	/// Random wobble added to the pointer once the aim is strong enough; zero otherwise.
	/// </summary>
	private Vector3 modif;

	public LayerMask onlytable;
	public LayerMask any;

	/// <summary>
	/// Scale for balls, markers and casts, chosen from the physical screen size in inches.
	/// </summary>
	public float size=1f;

	private bool[] activated = new bool[3];

	void Awake(){
		if(Screen.width/Screen.dpi>10)size=1.2f;
		else if(Screen.height/Screen.dpi>7)size=1.1f;
	}

	// Use this for initialization
	void Start () {
		decal= -Vector3.forward*4;
		diff=this;
		// Only the first ball responds at start.
		SetActivate (true, false , false);


		// DoAutoMode sets this key before reloading the scene, so the demo carries on after the
		// reload; deleting the key means it carries on just once.
		if(PlayerPrefs.HasKey("automode")){
			PlayerPrefs.DeleteKey("automode");
			AutoMode();
		}

		billeSc[2].transform.localScale=billeSc[1].transform.localScale=billeSc[0].transform.localScale = billeSc[0].transform.localScale*size;
	}
	

	 bool noHint=false;
 public	void DisableHint(){
		noHint=true;
	}
	
	public void EnableHint(){
		noHint=false;
	}
	
	 bool noEffect=false;
	public void DisableEffect(){
		noEffect=true;
	}
	
	/// <summary>
	/// Disabling a ball hides its arrow at once, while enabling it only marks it, so its arrow
	/// appears on the next drag start.
	/// </summary>
	public void SetActivate(bool one, bool two, bool three){
		if(one==false){
			activated[0] = false;
			fleche[0].SetActive(false);
		}else{
			activated[0] = true;
		}
		if(two==false){
			activated[1] = false;
			fleche[1].SetActive(false);
		}else{
			activated[1] = true;
		}
		if(three==false){
			activated[2] = false;
			fleche[2].SetActive(false);
		}else{
			activated[2] = true;
		}
	}

	Vector3 decal;
	
	bool predict=false;

	private float lastRelease;
	
	bool isCancelled=false;
	
	/// <summary>
	/// The arrow points opposite the drag. For example, a drag 5 units to the right puts the head 5
	/// units left of the ball and the shaft's centre 2.5 units left, with a y scale of 5.
	/// </summary>
	private void SetFleche(Vector3 pos , int id){
		Vector3 dir = new Vector3(pos.x, pos.y, -2)-oripos;
		float dist = dir.magnitude;
		
		if(id==0 && billeSc[0].isRunning==false) {
			// For ball 0 at rest, pulling back within 3 units of the press point cancels the aim,
			// and moving out again restores it; isCancelled makes each switch happen once.
			if ( dist < 3 ){
				if( !isCancelled ){
					isCancelled=true;
					fleche[0].SetActive(false);
					billeSc[0].Reset();
					StopShooting();
				}
				return;
			}else if (isCancelled){
				isCancelled=false;
				fleche[0].SetActive(true);
				StartShooting();
			}
		}
		
		tete[id].position=	billeSc[id].transform.position-dir+decal;
		
		ligne[id].position=	billeSc[id].transform.position-dir/2+decal;
		ligne[id].localScale=new Vector3(0.1f, dist);
		
		ligne[id].rotation=tete[id].rotation = Quaternion.LookRotation(ligne[id].forward, dir);

		//color
		if(ScoreAct.diff.isReadytorun==false &&  isTranspa[id]==false){
			isTranspa[id]=true;
			Material co = ligne[id].GetComponent<Renderer>().material;
			Color col = Color.Lerp(billeSc[id].oriCol,new Color(1,1,1,0),0.8f);
			tete[id].GetComponent<Renderer>().material.color = col;
			co.color = col;
		}

		if(ScoreAct.diff.isReadytorun==true &&  isTranspa[id]==true){
			isTranspa[id]=false;
			if(id==0)StartShooting();

			Material co = ligne[id].GetComponent<Renderer>().material;
			Color col = billeSc[id].oriCol;
			tete[id].GetComponent<Renderer>().material.color = col;
			co.color = col;
		}
	}


	private bool[] isTranspa = new bool[]{true, true,true};
	
	public override bool tapDown (Vector3 pos){
		oripos=pos;

		ScoreAct.diff.Check2Stop();
		return false;
	}
	
	/// <summary>
	/// A tap while ball 0 is moving applies Effect at the tapped point, unless DisableEffect was
	/// called.
	/// </summary>
	public override void tapRelease (Vector3 pos){
		if(billeSc[0].isRunning==true && noEffect==false){
			billeSc[0].Effect(pos, 1);
			if(OnEffect!=null)OnEffect();
			return;
		}

	}

	private Vector3 lastpos=Vector3.zero;


	public override bool tapDragStart (Vector3 pos){
		if(OnSling!=null)
			OnSling();

		for(int i=0;i<billeSc.Length;i++)
			if(activated[i]==true){
				fleche[i].SetActive(true);
				SetFleche(pos,i);
			}

		lastpos=pos;

		if(billeSc[0].isRunning==false)StartShooting();

		return true;
	}


	public override void tapDrag (Vector3 pos){
		// The lerp factor grows with the gap to the pointer. At 60 fps with a gap of 2, t ≈
		// 0.0167×4×3 ≈ 0.2, so far jumps are caught up faster.
		lastpos= Vector3.Lerp(lastpos, pos, Time.deltaTime*4*(1+ Vector3.Magnitude(lastpos-pos)));

		for(int i=0;i<billeSc.Length;i++)
			if(activated[i]==true)
				SetFleche(lastpos+modif, i);
	}

	/// <summary>
	/// Force points away from the drag: dragging 10 units down gives 200 up.
	/// </summary>
	private Vector3 SetForce(Vector3 npos){
		return (oripos-npos)*20;
	}

	public override void tapDragStop (Vector3 pos){
		if(isCancelled==true){
			isCancelled=false;
			return;
		}

		StopShooting();

		// The wobble counts twice in the actual shot.
		Vector3 nforce=SetForce(lastpos+modif*2);

		for(int i=0;i<billeSc.Length;i++)
			if(activated[i]==true){
				// Only the last enabled ball's Run result decides whether the sound and OnShot
				// fire.
				isTransparent= billeSc[i].Run(nforce);
				fleche[i].SetActive(false);
			}

		if(!isTransparent){
			if(JukeBox.diff)JukeBox.diff.PlaySource(GetComponent<AudioSource>());
			if(OnShot!=null)OnShot();
		}

	}

	private void StartShooting(){
		// Stopping first keeps a single Shooting loop running.
		StopCoroutine("Shooting");
		StartCoroutine("Shooting");
	}

	private void StopShooting(){
		impact1.GetComponent<Renderer>().enabled=false;
		impact2.GetComponent<Renderer>().enabled=false;
		StopCoroutine("Shooting");
		dist=0;
	}

	private IEnumerator Shooting(){
		int n=0;
		while(true){

			Vector3 velocity=(oripos-(lastpos+modif))*20;
			Vector3 ballpos=billeSc[0].transform.position;

			// A 6-unit drag gives velocity 120 and dist 14400/600 = 24.
			dist = (velocity.sqrMagnitude) /(600);

			float sca = dist/(size*1000);

			// modif
			if(dist>180/size){
				float mo = sca*sca*Utils.Rand(-1f,1f);
				if (mo<-60) mo =-Mathf.PingPong(-mo, 60);
				else if (mo>60) mo = Mathf.PingPong(mo, 60);
				modif = new Vector3(mo,mo);
			}else modif=Vector3.zero;

			// shooting
			if(noHint==false){
				Vector2 ballpos2D = ballpos;
				// If noHint is set, the prediction is skipped, but the wobble is still computed.
				RaycastHit2D hit = Physics2D.CircleCast(ballpos2D, 0.77f*size, velocity, dist, any);
				
				if(hit){
					
					impact1.transform.localScale=new Vector3(0.1f+sca, 0.1f+sca, 1)*size;
					impact2.transform.localScale=new Vector3(0.2f+sca, 0.2f+sca, 1f)*size;
					
					float alpha = dist>80? 0.8f-sca/1.5f : 0.8f;
					impact1.GetComponent<Renderer>().material.color=  new Color(colBlanche.r,colBlanche.g,colBlanche.b, alpha);
					impact2.GetComponent<Renderer>().material.color=  new Color(1,1,1, alpha/2);
					
					string ty= hit.transform.tag;
					
					// The bounced segment gets 60% of the length.
					dist*=0.6f;
					
					impact1.GetComponent<Renderer>().enabled=true;
					impact1.transform.position=(Vector3)hit.point +Vector3.forward;
					// The bounce starts from the ball's centre at contact, not from the contact
					// point.
					ballpos=hit.centroid;

					
					if(ty=="bande" || ty=="centre"){
						// col
						
						float angle=Vector3.Angle(velocity, -hit.normal) *0.272f +0.03f;
						float signe = Mathf.Sign(Vector3.Cross(velocity, -hit.normal).z);
						
						// The path leaves along the normal, turned toward the incoming side by
						// min(a², 4a) degrees, where a = incidence×0.272+0.03. For example, 30° of
						// incidence gives a ≈ 8.19, so the turn is 32.8°.
						velocity = Quaternion.AngleAxis((Mathf.Clamp(Mathf.Pow(angle,2),0,angle*4) )* signe, Vector3.forward)*hit.normal *velocity.magnitude;
						
						// Starting 2 units ahead stops the cast from hitting the same collider
						// again.
						ballpos2D = ballpos + (velocity.normalized*2);
						
						hit = Physics2D.CircleCast(ballpos2D, 0.77f*size, velocity, dist, any);
						
						if(hit){
							impact2.GetComponent<Renderer>().enabled=true;
							impact2.transform.position=(Vector3)hit.point +Vector3.forward;
						}else impact2.GetComponent<Renderer>().enabled=false;
						
					}else{



						// bill


						float oangle=Vector3.Angle(velocity, -hit.normal)/114;
						// (1−cos(2π·x^0.45))/2: no deflection head-on, the full 54° near 24° of
						// incidence, and about 5° at 90°.
						float sin=0.5f + Mathf.Cos(Mathf.PI + 2*Mathf.PI*Mathf.Pow(oangle,0.45f))/2;
						float bsigne = -Mathf.Sign(Vector3.Cross(velocity, -hit.normal).z);
						
						
						velocity=Quaternion.AngleAxis(bsigne*sin*54, Vector3.forward) *velocity;
						ballpos2D = ballpos + (velocity.normalized*2);
						
						hit = Physics2D.CircleCast(ballpos2D, 0.77f*size, velocity, dist, any);
						
						if(hit){
							impact2.GetComponent<Renderer>().enabled=true;
							impact2.transform.position=(Vector3)hit.point +Vector3.forward;
						}else impact2.GetComponent<Renderer>().enabled=false;
						
					}
					
				}else{
					// With no hit, the wobble is cleared.
					modif=Vector3.zero;
					impact1.GetComponent<Renderer>().enabled=false;
				}
			}
			yield return 0;
		}
	}

	public void AutoMode(){ StartCoroutine("DoAutoMode");}
	private IEnumerator DoAutoMode(){
		while(true){

			yield return new WaitForSeconds(0.3f);

			// A finished game resets play, keeps the mode, flags the demo and reloads the scene.
			if( ScoreAct.diff.isFinished){
				TouchAct.diff.ResetPlay(ScoreAct.diff.mode);
				PlayerPrefs.SetInt("mode", ScoreAct.diff.mode);
				TouchAct.diff.LoadGame("frenchy");
				PlayerPrefs.SetInt("automode", 1);
				break;
			}

			// Waits in random steps until shots are allowed.
			while(	ScoreAct.diff.isReadytorun==false){
				yield return new WaitForSeconds(Utils.Rand(0.05f, 0.8f));
			}

			// Random direction with magnitude 200–1000, the same as a 10–50 unit drag.
			billeSc[0].Run(Quaternion.AngleAxis(Utils.Rand(0f,360f), Vector3.forward)*Vector3.up*Utils.Rand(200f,1000f));
		}
	}

}
