/*
 * Builds and animates a 2D table: a mesh made of the ring of edge cells of a grid, whose inner
 * border is reshaped by formula-driven shapes, plus a polygon collider and an optional mirrored
 * centre piece. Awake sizes the grid from the camera, GenerateStructure keeps only the edge cells
 * and sends each inner-corner vertex through GetBordPos, and InitRefBord records which mesh vertex
 * belongs to each border index. NewTable chooses shape parameters for a table number and starts
 * EvolTable, which eases the border from rest positions (oriBord) to cached targets (destBord)
 * through the shared step value. MorphTable, Decay and the two wobble coroutines edit the same
 * meshes in place, each building a new Mesh per frame and destroying the old one.
 */
using UnityEngine;
using System.Collections;

using System;
using System.Collections.Generic;
using Coherent.Noise;
using Coherent.Noise.Generator;
using Coherent.Noise.Transformer;
using Coherent.Noise.Combiner;
using Coherent.Noise.Modifier;

public class TableGenerator : MonoBehaviour {
	// Parameters for table structure
[Range(0,1)]
	public	float taille = 0.2f;
	/// <summary>
	/// Together with taille, these Range values feed the shape formulas in GetBordPos; NewTable,
	/// Deforme and ForceTable overwrite them.
	/// </summary>
	[Range(0,1)]
	public 	float amplitude = 1f;
	[Range(0,1)]
	public	float frequence = 0.6f;
	/// <summary>
	/// Below 0.5 the pattern repeats in 2, 4 or 6 equal segments; from 0.5 up to 0.7 it mirrors
	/// across half the border; from 0.7 there is no symmetry. The pointe and gaps shapes ignore it.
	/// </summary>
	[Range(0,1)]
	public	float symetrie = 0.6f;
	/// <summary>
	/// Shifts the pattern along the border by round(decal*nbBord/2) indices.
	/// </summary>
	[Range(0,1)]
	public	float decal = 0;
	/// <summary>
	/// Shape for the next EvolTable, which copies it into forme when it starts.
	/// </summary>
	public	Schematic destforme;

	/// <summary>
	/// Passed to Utils.InitNoise in Start; replaced by a random value when ScoreAct.diff.mode is
	/// above 0.
	/// </summary>
	public int seed = 223;
	public CentreState centre = CentreState.disappearing;
	/// <summary>
	/// appearing and disappearing are transition states: EvolTable settles them as visible and
	/// invisible, and TransfoCentre scales the centre by step or 1-step while in them.
	/// </summary>
	public enum CentreState { appearing, disappearing, invisible, visible }

	//Private values for generation
	private bool isWobbling;
	/// <summary>
	/// Short screen side over long side plus 0.25, set in Awake; scales the radius of the
	/// circle-based shapes.
	/// </summary>
	private float sAR = 1.5f;
	/// <summary>
	/// cols and rows are recomputed in Awake from the camera; these values are only defaults.
	/// </summary>
	private int cols = 15;
	private int rows = 10;

	/// <summary>
	/// Lower-left corner of the cell grid in world space.
	/// </summary>
	private Vector3 origin;
	/// <summary>
	/// Positive half-width and half-height of the grid, used to normalise distances in the gaps
	/// shape.
	/// </summary>
	private float msizex;
	private float msizey;

	/// <summary>
	/// Scratch lists filled by AddPos; GenerateStructure and GenerateCentre each replace them
	/// before building their mesh.
	/// </summary>
	private List<Vector3> pos = new List<Vector3>();
	private List<Vector2> uvs = new List<Vector2>();

	/// <summary>
	/// Current 2D border outline, one entry per border index; every writer keeps the last entry
	/// equal to the first so the outline closes. It feeds the collider and the centre piece.
	/// </summary>
	private Vector2[] bord;
	/// <summary>
	/// Copy of bord right after the first generation; later shapes are all computed from these
	/// positions, so successive shapes do not compound.
	/// </summary>
	private Vector2[] refBord;
	/// <summary>
	/// Mesh vertex index for each border index, filled by InitRefBord.
	/// </summary>
	private int[] refIdVert;
	/// <summary>
	/// Rest position of each border vertex, where a transition starts; rewritten when GetBordPos
	/// runs outside a transition and by Decay.
	/// </summary>
	private Vector3[] oriBord;
	/// <summary>
	/// Targets of the running transition; a zero entry means not yet computed, and TableInit clears
	/// the array.
	/// </summary>
	private Vector3[] destBord;

	private Vector3[] tapis = new Vector3[4];
	/// <summary>
	/// Cell width and height, both set to 1 in Awake.
	/// </summary>
	private float passx;
	private float passy;

	//materials
	public	Material bordMat;
	public	Material insaneMat;
	public	Material insaneTapisMat;
	public	Material decayMat;
	public	Material meditMat;
	public	Material partMat;
	//physics material
	public	PhysicsMaterial2D bordPhy;

	//for squish effect after bing
	public	float jelly;

	//for diff instance
	public static TableGenerator diff;

	//centre collider
	private Schematic forme;
	/// <summary>
	/// Collider of the centre piece; its GameObject's Renderer is switched along with it.
	/// </summary>
	public	PolygonCollider2D centreCollider;
	public	MeshFilter centreFilter;

	// names and info system
	public TextMesh nbtableTxt;
	public TextMesh bonusTxt;

	private City[] allCities;
	private Sequence[] allSequences;
	private City city;

	public	Sequence sequence;
	private int sequId;
	/// <summary>
	/// True between TableInit and the end of EvolTable or MorphTable; it makes GetBordPos cache and
	/// lerp toward targets instead of rewriting rest positions, and makes Wobble do nothing.
	/// </summary>
	private bool isTableInit = false;

	/// <summary>
	/// Number of border indices, 2*(cols-1)+2*(rows-1)-3: a 15 by 10 grid gives 28+18-3 = 43.
	/// </summary>
	private int nbBord;
	/// <summary>
	/// Set by ForceTable so the next NewTable with an id above 0 keeps the forced parameters;
	/// NewTable clears it after that one use.
	/// </summary>
	private bool hasForceTable = false;

	/// <summary>
	/// Colours a transition blends from; EvolTable replaces them with the sequence colours when it
	/// ends.
	/// </summary>
	private Color oriCol;
	private Color oriTapisCol;

	public	Renderer tapisrend;

	public	int inputId;

	public	AudioClip[] bingSound;

	/// <summary>
	/// Rest vertices of the outer mesh that Wobbling displaces from; nverts is the array it writes
	/// each frame.
	/// </summary>
	private Vector3[] verts;
	/// <summary>
	/// Rest and working vertices of the centre mesh for WobblingCentre.
	/// </summary>
	private Vector3[] vertsCentre;
	private Vector3[] nverts;
	private Vector3[] nvertsCentre;
	private MeshFilter mf;

	/// <summary>
	/// Progress of the current transition, read by GetBordPos and TransfoCentre.
	/// </summary>
	float step = 1f;
	/// <summary>
	/// Transition speed multiplier, kept within 1.5 to 6 by Accelerate.
	/// </summary>
	float acc = 1.5f;

	/// <summary>
	/// Invoked once EvolTable has finished and the new table is in place.
	/// </summary>
	public	Action OnTableDown;

	/// <summary>
	/// Sizes everything from the camera before Start builds the mesh: the border arrays are
	/// allocated here with nbBord entries.
	/// </summary>
	void Awake() {
		diff = this;
		Application.targetFrameRate = 60;

		//GET CAMERA ORIGIN
		origin = GetOrigin(0.1f);

		if(Screen.width>Screen.height) {
			// A 1920 by 1080 screen gives sAR = 1080/1920 + 0.25 = 0.8125, and origin.x is cut to
			// 65% so the table is narrower than the screen.
			sAR = Screen.height/(Screen.width*1f)+.25f;
			origin = new Vector3(origin.x*.65f,origin.y*.95f,origin.z);
		}
		else {
			sAR = Screen.width/(Screen.height*1f)+.25f;
			origin = new Vector3(origin.x*.95f,origin.y*.95f,origin.z);
		}

		msizex = -origin.x;
		msizey = -origin.y;

		passx = 1;
		passy = 1;

		// One cell per world unit: an origin of (-7.5, -5) gives cols = ceil(15) = 15 and rows =
		// 10.
		cols = Mathf.CeilToInt(-(origin.x*2f) / passx);
		rows = Mathf.CeilToInt(-(origin.y*2f) / passy);

		nbBord = (((cols-1) * 2) + ((rows-1) * 2)) -3;

		bord = new Vector2[nbBord];
		oriBord = new Vector3[nbBord];
		destBord = new Vector3[nbBord];
		refBord = new Vector2[nbBord];

		// This is the renderer's shared material, so colour changes made through bordMat reach
		// every renderer using it.
		bordMat = GetComponent<Renderer>().sharedMaterial;

		oriCol = bordMat.color;
		bonusTxt.color = nbtableTxt.color = oriTapisCol = tapisrend.material.color;
	}

	/// <summary>
	/// Order matters: noise is initialised before anything draws from Utils, GenerateStructure
	/// builds bord and the mesh that InitRefBord scans, and TreatTableNames loads the lists that
	/// NewTable reads.
	/// </summary>
	void Start() {
		mf = gameObject.GetComponent<MeshFilter>();

		if(ScoreAct.diff.mode>0) { // MOD SPECIAL
			seed = Utils.RandInt(1,1000000000);
		}

		Utils.InitNoise(seed);

		GenerateStructure();

		InitRefBord();

		TreatTableNames();

		NewTable(ScoreAct.diff.id,true);
	}

	/// <summary>
	/// Because the last border entry equals the first, LastIndexOf maps that shared vertex to the
	/// last index only and refIdVert[0] keeps its default 0; UpdateStructure and Decay therefore
	/// read refIdVert[nbBord-1] for index 0.
	/// </summary>
	void InitRefBord() { // Initialize reference for deformation 
		bord.CopyTo(refBord,0);
		refIdVert = new int[refBord.Length];

		Mesh mesh = mf.sharedMesh;
		Vector3[] tv = mesh.vertices;

		List<Vector2> ltb = new List<Vector2>(refBord);

		for(int i=0; i<tv.Length; i++) {
			Vector2 tvi = tv[i];
			// Matching compares the vertex's xy, as the Vector2 conversion drops z.
			if(ltb.Contains(tvi)) refIdVert[ltb.LastIndexOf(tvi)] = i;
		}
	}

	void TreatTableNames() { // load cities and sequences
		List<City> loadedcities = DataStore.LoadFromFile<List<City>>("cities");
		allCities = new City[loadedcities.Count];
		loadedcities.CopyTo(allCities);

		List<Sequence> loadedsequences = DataStore.LoadFromFile<List<Sequence>>("sequences");
		allSequences = new Sequence[loadedsequences.Count];
		loadedsequences.CopyTo(allSequences);
	}

	/// <summary>
	/// Picks the city and colour sequence for table id. Above 2764 in mode 0, once a city exists,
	/// it keeps that city and alters it: one character at a random index has its code raised by
	/// one, and both sequence colours move 1% toward black, again on every later call.
	/// </summary>
	void UpdateTableInfo(int id) { // Update color table and bonus

		if(id>2764 && ScoreAct.diff.mode==0 && city!=null) {
			char[] cc = city.name.ToCharArray();
			int rmd = Utils.RandInt(1,cc.Length);
			cc[rmd] = (char)(cc[rmd]+1);

			sequence.colBord = Color.Lerp(sequence.colBord,Color.black,.01f);
			sequence.colTable = Color.Lerp(sequence.colTable,Color.black,.01f);
			
			city.name = string.Empty;
			for(int i=0; i<cc.Length; i++) {
				city.name += cc[i];
			}
		}
		else city = id>allCities.Length-1 || ScoreAct.diff.mode>0 ? allCities[Utils.GetRange("randcity"+id.ToString(),0,allCities.Length)] : allCities[id]; // PICK A RANDOM CITY BEYOND THE LIST
		// The city's pid selects the colour sequence.
		sequId = city.pid;

		sequence = allSequences[sequId];


		ScoreAct.diff.SetSpecials((ScoreAct.Specials)id,city.name);
	}

	/// <summary>
	/// Starts a transition: the cleared destBord forces each target to be computed once. A
	/// disappearing centre only loses its collider here; its renderer is hidden when EvolTable
	/// ends.
	/// </summary>
	void TableInit() {
		isTableInit = true;
		destBord = new Vector3[nbBord];
		
		if(centre==CentreState.appearing || centre==CentreState.visible) {
			centreCollider.enabled = true;
			centreCollider.GetComponent<Renderer>().enabled = true;
		}
		else if(centre==CentreState.disappearing || centre==CentreState.invisible) {
			centreCollider.enabled = false;
		}
	}

	public void Accelerate(float nacc) {
		 acc = Mathf.Clamp(nacc,1.5f,6f);
	}

	/// <summary>
	/// Raises acc by 0.05 per call; from 1.5 it takes 90 calls to reach 6.
	/// </summary>
	public void Accelerate() {
		 acc = Mathf.Clamp(acc+.05f,1.5f,6);
	}

	/// <summary>
	/// Full change to a new table: the border eases to the destforme shape while colours blend
	/// toward the sequence colours, then the result becomes the new rest state.
	/// </summary>
	IEnumerator EvolTable() { // TABLE DEFORMATION ON NEW TABLE (PASSING ON TABLE)
		TableInit();
		float maxt = 2;
		// The loop lasts this long, as t grows by deltaTime*acc up to 2: about 1.33 s at acc 1.5.
		float time = maxt/acc;

		ScoreAct.diff.scBlanche.LargeColli(time);
		ScoreAct.diff.scRouge.LargeColli(time);
		ScoreAct.diff.scOrange.LargeColli(time);

		// forme stays fixed for the whole transition.
		forme = destforme;
		Schematic oldsche = forme;
		float oldtaille = taille;
		float oldampli = amplitude;
		float oldfrequ = frequence;
		float oldsym = symetrie;
		float olddecal = decal;

		float t = 0.0f;
		step = 0f;

		while(t < maxt) {
			// Eased progress with a fading cosine bounce: t=1 gives Lerp(0, 0.5+1/2, 0.7) = 0.7;
			// t=1.5 gives 0.75 because the cosine term clamps to 0; near t=2 it approaches 1.33.
			// Vector3.Lerp and Color.Lerp clamp their t, so only TransfoCentre shows values above
			// 1.
			step = Mathf.Lerp(0, t/2f + Mathf.Lerp(0,1,Mathf.Cos(t*Mathf.PI*2))/(1f+t), t*.7f);

			UpdateStructure();

			bordMat.color = Color.Lerp(oriCol,sequence.colBord,step);
			Color fond = Color.Lerp(oriTapisCol,sequence.colTable,step);
			ScoreAct.diff.PaintText(fond);
			tapisrend.material.color = fond;

			t += Time.deltaTime*acc;
			yield return 0;
		}

		// Snaps to the exact end state and adopts the sequence colours as the new base.
		step = 1;
		tapisrend.material.color = oriTapisCol = sequence.colTable;
		oriCol = sequence.colBord;
		ScoreAct.diff.PaintText(sequence.colTable);
		partMat.color = oriCol;

		// With isTableInit off, this pass makes GetBordPos write the final shape into oriBord, so
		// the next transition starts from it.
		isTableInit = false;
		UpdateStructure();

		// Wobbling displaces from verts, so they are captured only after the final shape is
		// applied.
		verts = nverts = new Vector3[mf.sharedMesh.vertexCount];
		mf.sharedMesh.vertices.CopyTo(verts,0);
		mf.sharedMesh.vertices.CopyTo(nverts,0);
		
		// An appearing centre settles as visible and its vertices become the wobble rest
		// positions; a disappearing one settles as invisible with its renderer hidden.
		if(centre == CentreState.appearing) {
			centre = CentreState.visible;
			vertsCentre = nvertsCentre = centreFilter.sharedMesh.vertices;
		}
		else if(centre==CentreState.disappearing || centre==CentreState.invisible) {
			centre = CentreState.invisible;
			centreCollider.GetComponent<Renderer>().enabled = false;
		}
		
		if(OnTableDown!=null) OnTableDown();
	}

	/// <summary>
	/// Returns the position of border index id for base position nvec under the current shape.
	/// During a transition, once an index has a cached target it only lerps oriBord toward it by
	/// step, so the formula below, including its writes to frequence, runs once per index per
	/// transition.
	/// </summary>
	Vector3 GetBordPos(Vector3 nvec, int id) {
		if(destBord[id] != Vector3.zero && isTableInit) {
			return Vector3.Lerp(oriBord[id],destBord[id],step);
		}

		// The last index is the same point as index 0, so it takes the same pattern position.
		float modif = id==nbBord-1 ? 0 : id;
		float tmodif = nbBord;

		if(forme != Schematic.pointe && forme != Schematic.gaps) {
			if(symetrie < .5f) {
				// nbBord 43 with symetrie 0.3 gives ti = ceil(1.55) = 2 and tmodif = 10.75, so the
				// pattern repeats every 10.75 indices.
				int ti = Mathf.CeilToInt((symetrie+.01f)*5f);
				tmodif = nbBord/(2f*ti);
				modif = Mathf.Repeat(modif,tmodif);
			}
			else if(symetrie < .7f) {
				tmodif = nbBord/2f;
				modif = Mathf.PingPong(modif,tmodif);
			}
		}

		// decal 0.5 with nbBord 43 shifts by round(10.75) = 11 indices.
		float dec = Mathf.Round(decal*nbBord/2);
		modif = Mathf.Repeat(modif+dec,nbBord-1);

		Vector3 newBordPos = Vector3.zero;

		// Integer division: 43/4 = 10. quartiers is the block length for the block shapes:
		// frequence 0.6 gives (int)(10 - 9*0.48) = 5.
		float tiers = nbBord/4;
		int quartiers = (int)(tiers - (tiers-1)*(frequence*.8f));

		if(forme==Schematic.mixing) {
			// The clamp is written back to frequence and stays after this call.
			frequence = Mathf.Clamp(frequence,0,0.9f);
		}

		// mixing varies the shape along the border: frequence*9*modif/nbBord is rounded and cast
		// to Schematic, so with frequence 0.9 the index runs from 0 up to 8.
		Schematic sforme = (Schematic)(forme == Schematic.mixing ? Mathf.RoundToInt(frequence*9*modif/nbBord) : (int)forme);

		// BORD MODIF HERE
		float vecx = nvec.x;
		float vecy = nvec.y;
		switch(sforme) {
			case Schematic.normal: // NORMAL
				// Scales between 0.5 and 1 with taille.
				float asized = .5f + taille/2f;
				newBordPos = nvec*asized;
				break;
			case Schematic.cercle: // CERCLE (A COUPER)
				// Circle shapes use only the direction of nvec: radius (14+3*taille)*sAR, scaled
				// by a ripple of round(2*frequence) lobes of up to ±0.2*amplitude, plus a ripple
				// of round(8*frequence) lobes adding up to ±4*(0.2+amplitude).
				float cersized = (14+taille*3f)*sAR;
				float par = 1 + 0.2f * amplitude * Mathf.Cos(2*Mathf.PI*Mathf.Round(2*frequence) * modif / nbBord);
				float csin = 4*(0.2f+amplitude) * Mathf.Cos(2*Mathf.PI*Mathf.Round(8*frequence) * modif / nbBord);
				newBordPos = nvec.normalized * (cersized+csin) * par;
				break;
			case Schematic.pointe: // POINTE
				int min = 0;
				// Indices strictly between 0 and 2+frequence*nbBord are pulled in to form a point;
				// the rest get a small sine wobble from x and symetrie.
				int max = (int)(min+2+frequence*nbBord);
				newBordPos = (modif>min && modif<max) ? nvec*(.5f+taille/2f)*(1.3f-amplitude*.4f)*0.5f : (nvec*(.5f+taille/2f-Mathf.Sin(symetrie*vecx/5)/10));
				break;
			case Schematic.eclate: // ECLATE
				// eclat is the block number, floor(modif/quartiers): with quartiers 5, indices 0
				// to 4 are block 0 and 5 to 9 block 1. Even and odd blocks get different scales.
				int eclat = ((int)modif - (int)modif % quartiers)/quartiers;
				newBordPos = (eclat % 2 == 0) ? nvec*(Mathf.PingPong(eclat*.4f,1.1f-frequence)*.5f+.7f)*(.5f+taille/3f) : nvec*(.6f+taille/3f)*(0.5f+amplitude*.5f);
				break;
			case Schematic.destructure: // destructure
				// pping rises from 0 to about 1 and back along the border, so the cosine ripple is
				// strongest halfway round.
				float pping = (Mathf.PingPong(modif,nbBord/2))*2/nbBord;
				newBordPos = nvec*(.6f+taille/4f)*(1f+0.8f*0.25f * (pping*amplitude) * Mathf.Cos(modif*Mathf.PI*frequence/3f + (decal*3)));
				break;
			case Schematic.coussin: // coussin
				// Scale depends on the squared distance from the world origin over 3000, clamped
				// to 0.4..1.
				float distanos = Vector3.SqrMagnitude(nvec)/3000;
				float nmodif = Mathf.Clamp(0.8f+(Mathf.Cos(distanos*Mathf.PI*8*frequence+(decal*3)))*amplitude/6+(taille/4)-amplitude*.5f*distanos,0.4f,1);
				newBordPos = nvec*nmodif;
				break;
			case Schematic.deform: // deform
				float pping2 = (Mathf.PingPong(modif*6*frequence/nbBord,1));
				newBordPos = nvec*(0.75f+taille/4-pping2*amplitude*.5f);
				break;
			case Schematic.eclatecercle: // ECLATECERCLE
				float sizer = (14+taille*3f)*sAR;
				float amplisized = 3.0f*amplitude;
				int eclat2 = ((int)modif - (int)modif % quartiers)/quartiers;
				// Same blocks as eclate, but on a circle of radius sizer, with odd blocks pushed
				// out by 3*amplitude.
				newBordPos = eclat2 % 2 == 0 ? nvec.normalized*(Mathf.PingPong(eclat2*.4f,1.1f-frequence)*.5f+.7f)*sizer : nvec.normalized*(sizer+amplisized);
				break;
			case Schematic.geometrique: // geometrique
				int pingmodif = (int)Mathf.PingPong(modif,nbBord/3f);
				int eclatex = (pingmodif - pingmodif % quartiers)/quartiers;
				float gomodif = Mathf.Clamp((0.6f+modif/nbBord-(amplitude*.3f))*1.4f,0.4f,1f);
				newBordPos = (eclatex % 2 == 0) ? nvec*(.5f+taille/3f)*gomodif : nvec*(.4f+taille/3f);
				break;
			case Schematic.gaps: // GAPS
				float tnbBord = (nbBord/2);
				float pmodif = Mathf.Repeat(modif,tnbBord);
				// mox grows with distance from the centre, offset sideways by symetrie, so nearer
				// points are divided less.
				float mox = 0.01f+1.4f*(Mathf.Abs(vecx + (symetrie-.5f)*10)) / msizex * (0.8f + frequence/2) + (Mathf.Abs(vecy) / msizey);
				// Indices in each half beyond open are pushed out: nbBord 43 and amplitude 0.5
				// give tnbBord 21 and open = (int)(21-13.65) = 7.
				int open = (int)(tnbBord - tnbBord*(-(amplitude*.7f)+1));
				
				newBordPos = pmodif > open ? nvec * Mathf.Clamp((amplitude*2)-.5f, 0.5f, 1.5f) : (pmodif==0 ? nvec * Mathf.Clamp(amplitude*1.2f, 0.5f, 1.5f) : nvec * (0.6f + (1f-taille)*.3f) / mox);
				break;
			case Schematic.gapscercle: // GAPSCERCLE
				float tnbBord2 = (nbBord/2);
				float pmodif2 = Mathf.Repeat(modif,tnbBord2);
				float scercle = (0.6f+taille/3f)*(1f + .3f * (0.5f+amplitude*.3f) * Mathf.Cos(pmodif2 * Mathf.PI*(0.2f+frequence)*.1f  + (decal*3)));

				newBordPos = (pmodif2 > tnbBord2 - tnbBord2*(-(amplitude*.7f)+1)) ? nvec*Mathf.Clamp((amplitude-taille)*2-.5f,0.6f,1.5f)*scercle : nvec*scercle;
				break;
			case Schematic.squeeze: // SQUEEZE
				int eclat3 = ((int)modif - (int)modif % quartiers)/quartiers;
				// tmodif3 grows along the border, clamped to 0.8..1.2; only every fourth block is
				// pulled in.
				float tmodif3 = Mathf.Clamp(.01f + 2.4f*modif/nbBord,0.8f,1.2f);
				newBordPos = (eclat3 % 4 == 0) ? nvec*(.5f+taille*.3f)/tmodif3 : nvec*(tmodif3+amplitude*.3f-.5f);
				break;
			case Schematic.warzone: // WARZONE
				// Raises frequence by 0.0001 on each call and keeps the change.
				frequence+=0.0001f;
				newBordPos = nvec*(.6f+taille/3f)*(1f+0.3f*Mathf.Cos(modif*Mathf.PI*frequence/3f + (decal*3)));
				break;
		}

		// Outside a transition the result becomes the rest position; inside one it is cached as
		// the target and the current eased position is returned.
		if(!isTableInit) {
			oriBord[id] = newBordPos;
		}
		else {
			destBord[id] = newBordPos;
			newBordPos = Vector3.Lerp(oriBord[id],newBordPos,step);
		}

		return newBordPos;
	}

	void MoveObjects() {


	}

	public string GetCity(int nid) {
		return allCities[nid].name;
	}

	/// <summary>
	/// Shifts parameters with wrap-around, keeping amplitude and taille within 0.2..1: amplitude
	/// 0.9 plus 0.1 gives 0.2+Repeat(1.0, 0.8) = 0.4. taille moves the opposite way. Then restarts
	/// MorphTable.
	/// </summary>
	public void Deforme(float dec, float frequ, float tai) {
		decal = Mathf.Repeat(decal+dec,1f);
		frequence = Mathf.Repeat(frequence+frequ,1);
		amplitude = 0.2f+Mathf.Repeat(amplitude+tai,0.8f);
		taille = 0.2f+Mathf.Repeat(taille-tai,0.8f);

		bordMat.color = oriCol = Color.white;

		StopCoroutine("MorphTable");
		StartCoroutine("MorphTable");
	}

	/// <summary>
	/// Linear step from 0 to 1 over 1/acc seconds; forme is not reassigned, so only parameter
	/// changes show.
	/// </summary>
	IEnumerator MorphTable() { // TABLE DEFORMATION IN PLACE (DEFORME), SAME FORM AND COLOURS
		TableInit();
		float t = 0.0f;

		while(t < 1) {
			step = t;
			UpdateStructure();
			t += Time.deltaTime*acc;
			yield return 0;
		}

		step = 1;
		isTableInit = false;
		UpdateStructure();

		verts = nverts = new Vector3[mf.sharedMesh.vertexCount];
		mf.sharedMesh.vertices.CopyTo(verts,0);
		mf.sharedMesh.vertices.CopyTo(nverts,0);
	}

	/// <summary>
	/// Only stores parameters; nothing moves until NewTable, which then skips its own generation
	/// once.
	/// </summary>
	public void ForceTable(Table tab, bool withcenter = false) {

		amplitude = tab.amplitude;
		frequence = tab.frequence;
		decal = tab.decal;
		taille = tab.taille;
		destforme = tab.destforme;
		symetrie = tab.symetrie;

		hasForceTable = true;

		if(withcenter) centre = CentreState.appearing;

	}

	/// <summary>
	/// Only the shape changes; the other parameters keep their values.
	/// </summary>
	public void RandomizeTable() { // COMPLETELY NEW TABLE

		destforme = (Schematic)Utils.RandInt(1,14);
		StopCoroutine("EvolTable");
		StartCoroutine("EvolTable");
	}

	/// <summary>
	/// Prepares table newid and returns it. Without direct it animates through EvolTable; with
	/// direct the shape is applied at once.
	/// </summary>
	public int NewTable(int newid, bool updateInfo, bool direct=false) {
		// A running border wobble rebuilds the mesh from its own vertex arrays every frame, so it
		// is stopped before the table changes.
		StopCoroutine("Wobbling");
		isWobbling = false;

		inputId = newid;
		if(updateInfo) UpdateTableInfo(newid);

		// nSpeed reaches 1 at table 500 in mode 0 (id 250 gives 0.5), at 50 in mode 1 and at 200
		// above mode 2; mode 2 uses 0.75 plus a quarter of a keyed value.
		float nSpeed = ScoreAct.diff.mode==0 ? Mathf.Clamp(newid/500f,0,1) :
					   ScoreAct.diff.mode==1 ? Mathf.Clamp(newid/50f,0,1) :
					   ScoreAct.diff.mode==2 ? (.75f+(Utils.GetFloat("randinsane"+newid.ToString())/4)) :
					   Mathf.Clamp(newid/200f,0,1);

		if(JukeBox.diff) JukeBox.diff.PlayTable(destforme,acc/1.5f);

		// Id 0, or a forced table, keeps the current parameters.
		if(newid > 0 && !hasForceTable) {
	//----------------------------------- first time generation or data loss
			float speed = Mathf.Clamp((newid - sequence.minId + 1)/(float)sequence.sequLength,0,1);

			// Each parameter mixes progress with a value from Utils keyed by a name plus the id.
			amplitude = Mathf.Clamp(0.1f+Utils.GetFloat("ampli"+newid.ToString())*.4f + speed*.5f,0,1);
			frequence = Mathf.Clamp(speed*.7f + .3f*(Utils.GetFloat("frequ"+newid.ToString())),0,1);
			symetrie = Utils.GetFloat("sym"+newid.ToString());
			decal = Utils.GetFloat("decal"+newid.ToString());
			taille = Mathf.Clamp(.05f+.3f*speed + .5f*nSpeed+.2f*Utils.GetFloat("taille"+newid.ToString()),0,1);

			// Below 3000 the shape changes only when the keyed value is under 0.8, otherwise the
			// previous destforme is kept; from 8848 every table is warzone.
			if(newid<3000) {
				if(Utils.GetFloat("nforme"+newid.ToString()) < 0.8f) {
					destforme = (Schematic)Utils.GetRange("formecrazy"+newid.ToString(),1,13);
				}
			}
			else if(newid<8848) {
				destforme = (Schematic)Utils.GetRange("forme"+newid.ToString(),6,14);
			}
			else {
				destforme = Schematic.warzone;
			}
		}
		else {
			hasForceTable = false;
		}
	//-----------------------------------

		if(destforme != Schematic.gaps && destforme != Schematic.mixing && destforme != Schematic.squeeze && taille > 0.9f && Utils.GetFloat("formecentre"+newid.ToString())>0.8f) { // centre
			if(centre == CentreState.invisible) {
				centre = CentreState.appearing;
			}
		}
		else {
			if(centre ==	CentreState.visible) {
				centre = CentreState.disappearing;
			}
		}

	//----------------------------------- gaps
		if(destforme == Schematic.gaps) {
			// Gaps opens the outline, so the four surrounding colliders become triggers for that
			// shape only.
			ScoreAct.diff.scRight.GetComponent<Collider2D>().isTrigger = ScoreAct.diff.scLeft.GetComponent<Collider2D>().isTrigger = ScoreAct.diff.scBottom.GetComponent<Collider2D>().isTrigger = ScoreAct.diff.scTop.GetComponent<Collider2D>().isTrigger = true;
		}
		else {
			ScoreAct.diff.scRight.GetComponent<Collider2D>().isTrigger = ScoreAct.diff.scLeft.GetComponent<Collider2D>().isTrigger = ScoreAct.diff.scBottom.GetComponent<Collider2D>().isTrigger = ScoreAct.diff.scTop.GetComponent<Collider2D>().isTrigger = false;
		}
	//-----------------------------------

		bordPhy.bounciness = 0.8f;
		bordPhy.friction = 0.01f;

		jelly = 0.4f;

		// TableInit clears destBord and enables a wanted centre; switching isTableInit back off
		// before GenerateStructure makes GetBordPos write oriBord directly.
		if(direct) { // FIRST FRAME
			TableInit();
			step = 1f;
			bordMat.color = sequence.colBord;
			tapisrend.material.color = sequence.colTable;

			if(centre == CentreState.appearing || centre == CentreState.visible) {
				centre = CentreState.visible;
				centreCollider.GetComponent<Renderer>().enabled = true;
			}
			else if(centre==CentreState.disappearing || centre==CentreState.invisible) {
				centre = CentreState.invisible;
				centreCollider.GetComponent<Renderer>().enabled = false;
			}

			isTableInit = false;
			GenerateStructure();
			verts = nverts = mf.sharedMesh.vertices;
		}
		else {
			StopCoroutine("EvolTable");
			StartCoroutine("EvolTable");
		}

		return newid;
	}

	// GENERATION

	public Vector3 GetOrigin(float modi=0) { // Return origin of camera

		// World point on the viewport's left edge at height modi (0 is the bottom), with z
		// flattened to 0.
		Vector3 corner = Camera.main.ViewportToWorldPoint(new Vector3(0,modi,-10));
		
		return new Vector3(corner.x,corner.y,0);
	}

	/// <summary>
	/// Returns the index of an identical existing position, so corners shared by neighbouring cells
	/// become one vertex; uv is the position's xy. The search is linear.
	/// </summary>
	int AddPos(Vector3 coo) { // Add vertex position and uv
		if(pos.Contains(coo)) return pos.LastIndexOf(coo);
		
		pos.Add(coo);
		uvs.Add(coo);
		return pos.Count-1;
	}

	/// <summary>
	/// Places one corner of edge cell (cid, rid). Corners on the inner side of the ring get a
	/// border index, starting at the corner nearest origin, along rid 0, up the last column, back
	/// along the last row and down column 0, and are reshaped by GetBordPos.
	/// </summary>
	Vector3 ModPos(int cid, int rid, Sides side, Vector3 vec) { // Adjust location of a vertex in a cube of 4 verts
		int idBord = -1;

		Vector3 newvec = origin + vec;

		if(cid==0 && rid==0 && side==Sides.topright) {
			idBord = 0;
			tapis[0] = newvec;
		}
		else if(cid>0 && cid<cols-1 && rid==0 && (side==Sides.topright||side==Sides.topleft) ) { // top collider
			idBord = side==Sides.topleft ? cid-1 : cid; 
		}
		else if((cid==cols-1) && ((rid==0 && side==Sides.topleft) || (rid==1 && side==Sides.botleft))) {
			idBord = cols-2;
			tapis[1] = newvec;
		}
		else if(cid==cols-1 && (rid<rows-1 && rid>0) && (side==Sides.topleft||side==Sides.botleft) ) { // right collider
			idBord = side==Sides.botleft ? cols-3+rid : cols-2+rid ;
		}
		else if(cid==cols-1 && (rid==rows-1 && side==Sides.botleft) ) {
			idBord = cols-2+rows-2;
			tapis[2] = newvec;
		}	
		else if(cid>0 && cid<cols-1 && (rid==rows-1 && (side==Sides.botright||side==Sides.botleft)) ) { // bot collider
			idBord = side==Sides.botright ? (cols-2)*2+rows-2-cid : (cols-2)*2+rows-1-cid ;
		}
		else if(cid==0 && (rid==rows-1 && side==Sides.botright) ) { // bot collider
			tapis[3] = newvec;
			idBord = (cols-2)*2+rows-2;
		}
		else if(cid==0 && (rid<rows-1 && rid>0) && (side==Sides.topright||side==Sides.botright) ) { // left collider
			idBord = side==Sides.topright ? (cols-2)*2+(rows-2)+(rows-2)-rid : (cols-2)*2+(rows-2)+(rows-1)-rid ;
		}

		if(idBord>-1) {
			newvec = GetBordPos(newvec,idBord);

			// The last border index stores bord[0], keeping the outline closed.
			bord[idBord] = (idBord==bord.Length-1) ? bord[0] : (Vector2)newvec;

			return newvec;
		}
		else return newvec*1.8f; // Not used verts are far away
	}

	void UpdateCollider() {
		// One path traces a 200 by 200 square, returns to its start and then follows the border,
		// so the solid area lies between the square and the border outline.
		Vector2[] boundPos = new Vector2[bord.Length+5];
		boundPos[0] = new Vector2(-100, -100);
		boundPos[1] = new Vector2(100, -100);
		boundPos[2] = new Vector2(100, 100);
		boundPos[3] = new Vector2(-100, 100);
		boundPos[4] = new Vector2(-100, -100);
		bord.CopyTo(boundPos,5);

		GetComponent<PolygonCollider2D>().points = boundPos;
	}

	/// <summary>
	/// Full mode runs Decay with decayMat; single mode only swaps in meditMat tinted with the
	/// border colour.
	/// </summary>
	public void StartDecay(bool single=false) { // ULTRA

		if(!single) {
			StopCoroutine("Decay");
			StartCoroutine("Decay");

			GetComponent<Renderer>().material = decayMat;
			centreFilter.GetComponent<Renderer>().material = decayMat;
		}
		else {
			meditMat.color = bordMat.color;
			GetComponent<Renderer>().material = meditMat;
			centreFilter.GetComponent<Renderer>().material = meditMat;
		}
	}

	public void StopDecay(bool single=false) {
		if(!single) {
			StopCoroutine("Decay");
		}

		// Restores bordMat, which is insaneMat once InsaneShader has run.
		GetComponent<Renderer>().material = bordMat;
		centreFilter.GetComponent<Renderer>().material = bordMat;
	}

	/// <summary>
	/// Endless erosion: each round picks a 20-index window and pushes the vertices strictly inside
	/// it, 19 of them, radially until t reaches 1.
	/// </summary>
	IEnumerator Decay() { // ULTRA MODE
		int oid = ScoreAct.diff.id-1;
		yield return new WaitForSeconds(.5f);
		ScoreAct.diff.Display("ULTRA");
		float mode = ScoreAct.diff.mode;
		while(true) {
			// gradation grows with tables passed since Decay began: one table gives 0.6+1/6 ≈
			// 0.77, capped at 3 from 15 tables on.
			float gradation = Mathf.Clamp(.6f+(ScoreAct.diff.id-oid)/6f,0.6f,3f);
			yield return 0;
			
			float t=0f;
			int min = Utils.RandInt(0,bord.Length-20);
			int max = min+20;

			float sens = Utils.Rand(0,1)>0.5f ? -1 : 1;

			float control = 4f;

			while(t < 1f) {	
				// Mode 1 with gradation 0.77 gives modif 4.77, so a round lasts about 1/(2*4.77) ≈
				// 0.1 s.
				float modif = control+gradation*mode;

				Mesh mesh = mf.sharedMesh;
				Vector3[] vert = mesh.vertices;

				for(int i=0; i<refIdVert.Length; i++) {
					if(i > min && i < max) {
						int vid = i==0 ? refIdVert[nbBord-1] : refIdVert[i];
						float dist = Vector3.SqrMagnitude(vert[vid]);

						// Squared-distance bounds keep vertices roughly between radius 6.3 and
						// 17.3: inside they turn outward, beyond they turn inward.
						if(dist < 40f) sens = 1f;
						if(dist > 300f) sens = -1f;

						vert[vid] = vert[vid] + sens*Vector3.Lerp(Vector3.zero,vert[vid].normalized*modif,Time.deltaTime*gradation);
						bord[i] = (i==bord.Length-1) ? bord[0] : (Vector2)vert[vid];
						
						// oriBord follows the erosion so the next transition starts from the
						// eroded shape.
						oriBord[i] = (i==bord.Length-1) ? oriBord[0] : vert[vid];
					}
				}

				// Later wobbles use the eroded positions as rest.
				verts = vert;

				Mesh nmesh = new Mesh();
				nmesh.vertices = vert;
				nmesh.triangles = mesh.triangles;
				nmesh.uv = mesh.uv;
				nmesh.RecalculateNormals();

				if(mf)
					DestroyImmediate(mesh, true);

				mf.mesh = nmesh;
				UpdateCollider();
				
				UpdateCentre();
				vertsCentre = centreFilter.mesh.vertices;

				t += (Time.deltaTime*2f*(modif));// TABLE DECAY SPEED
				yield return 0;
			}
		}
	}

	public void InsaneShader() {
		insaneMat.color = bordMat.color;
		// bordMat itself is replaced, so later colour changes and StopDecay use insaneMat.
		bordMat = insaneMat;
		GetComponent<Renderer>().sharedMaterial = centreFilter.GetComponent<Renderer>().sharedMaterial = insaneMat;
		StartCoroutine("InsaneAcc");
	}

	/// <summary>
	/// Runs forever: t grows 0.04 per second, _Frequence moves between 0.08 and 0.01 every 12.5 s,
	/// and _Amplitude ramps from 0 to 20 over 50 s.
	/// </summary>
	IEnumerator InsaneAcc() {
		float t = 0f;

		while(true) {
			float n = Mathf.Lerp(0.08f,0.01f,Mathf.PingPong(t*2,1));

			insaneMat.SetFloat("_Frequence",n);
			insaneMat.SetFloat("_Amplitude",Mathf.Clamp(t,0,2f)*10);


			
			t+=Time.deltaTime*.040f;
			yield return 0;
		}
	}

	/// <summary>
	/// Each border index i gets GetBordPos(refBord[i], i) at its mesh vertex; the mesh is rebuilt
	/// rather than edited, then the collider and centre follow bord.
	/// </summary>
	void UpdateStructure() { // UPDATE POSITION OF ONLY OUTER VERTICES FOR MORPH | EVOL
		Mesh mesh = mf.sharedMesh;
		Vector3[] verto = mesh.vertices;

		for(int i=0; i<refIdVert.Length; i++) {
			int vid = (i==0) ? refIdVert[nbBord-1] : refIdVert[i];
			verto[vid] = GetBordPos(refBord[i],i);
			bord[i] = (i==bord.Length-1) ? bord[0] : (Vector2)verto[vid];
		}

		Mesh nmesh = new Mesh();
		nmesh.vertices = verto;
		nmesh.triangles = mesh.triangles;
		nmesh.uv = mesh.uv;
		nmesh.RecalculateNormals();

		if(mf)
			DestroyImmediate(mesh, true);

		mf.mesh = nmesh;
		UpdateCollider();

		UpdateCentre();
	}

	/// <summary>
	/// Vertex 0 is the hub and is left alone; the others follow bord through TransfoCentre, and the
	/// collider uses the same xy values, hub first.
	/// </summary>
	void UpdateCentre() { // UPDATE POSITION OF CENTRE COLLIDER

		if(centre == CentreState.invisible) return;

		Mesh mesh = centreFilter.sharedMesh;
		Vector3[] centreVert = mesh.vertices;
		Vector2[] tmpuvs = mesh.uv;

		for(int i=1; i<bord.Length; i++) {
			centreVert[i] = TransfoCentre(i,step);
			tmpuvs[i] = centreVert[i];
		}

		Mesh nmesh = new Mesh();
		nmesh.vertices = centreVert;
		nmesh.triangles = mesh.triangles;
		nmesh.uv =tmpuvs;
		nmesh.RecalculateNormals();
		
		if(centreFilter)
			DestroyImmediate(mesh, true);

		centreFilter.mesh = nmesh;
		centreCollider.points = tmpuvs;
	}

	/// <summary>
	/// Builds a fan around a hub at index 0 with two windings per segment, so the piece shows from
	/// both faces; AddPos merges the repeated closing point.
	/// </summary>
	void GenerateCentre() { // GENERATES THE CENTER PIECE
		List<int> centretris = new List<int>();
		uvs = new List<Vector2>(){Vector2.zero};
		pos = new List<Vector3>(){Vector3.zero};

		Vector3 previous = Vector3.zero;

		float amount = Mathf.Clamp(step,0,1);


		for(int i=0; i<bord.Length;i++) { // GENERATE VERTICES FROM BORD
			int j = (i==bord.Length-1) ? 0 : i+1;

			// Each segment starts at the previous segment's end, so only the first segment
			// computes its start.
			Vector3 vert1 = previous == Vector3.zero ? TransfoCentre(i,amount) : previous;
			int id1 = AddPos(vert1);

			Vector3 vert2 = TransfoCentre(j,amount);
			int id2 = AddPos(vert2);

			// ADD 3 TRIS
			centretris.Add(0);
			centretris.Add(id2);
			centretris.Add(id1);

			// BACK
			centretris.Add(0);
			centretris.Add(id1);
			centretris.Add(id2);

			previous = vert2;
		}

		if(centreFilter)
			DestroyImmediate(centreFilter.sharedMesh);

		Mesh nmesh = new Mesh();
		nmesh.vertices = pos.ToArray();
		nmesh.triangles = centretris.ToArray();
		Vector2[] tmpuvs = uvs.ToArray();
		nmesh.uv = tmpuvs;
		nmesh.RecalculateNormals();
		centreFilter.mesh = nmesh;
		centreCollider.points = tmpuvs;

		if(centre == CentreState.invisible) {
			centreCollider.GetComponent<Renderer>().enabled = false;
		}
	}	

	/// <summary>
	/// Only edge cells get geometry, four corners and two triangles each. With k outer and j inner,
	/// cell (0,0) comes before (0,1), so bord[0] is set before the last index copies it.
	/// </summary>
	void GenerateStructure() { // GENERATES THE FULL OUTER BORDER RECTANGLE OF TABLE	
		List<int> boundary = new List<int>();
		uvs = new List<Vector2>();
		pos = new List<Vector3>();

		for(int k=0; k<cols; k++) {
			for(int j=0; j<rows; j++) {
				
				bool isEdge = false;
				if(k==0 || k==cols-1) isEdge = true;
				if(j==0 || j==rows-1) isEdge = true;

				if(isEdge) {
					Vector3 vert1 = ModPos(k,j,Sides.botleft,new Vector3(k*passx,j*passy,1));
					Vector3 vert2 = ModPos(k,j,Sides.botright,new Vector3((k+1)*passx,j*passy,1));
					Vector3 vert3 = ModPos(k,j,Sides.topright,new Vector3((k+1)*passx,(j+1)*passy,1));
					Vector3 vert4 = ModPos(k,j,Sides.topleft,new Vector3(k*passx,(j+1)*passy,1));
					
					int id1 = AddPos(vert1);
					int id2 = AddPos(vert2);
					int id3 = AddPos(vert3);
					int id4 = AddPos(vert4);

					boundary.AddRange(new List<int>{id1,id4,id3,id1,id3,id2});
				}
			}
		}

		Mesh mesh = mf.sharedMesh;

		if(mf)
			DestroyImmediate(mesh, true);

		Mesh nmesh = new Mesh();
		nmesh.vertices = pos.ToArray();
		nmesh.triangles = boundary.ToArray();
		nmesh.uv =uvs.ToArray();
		nmesh.RecalculateNormals();
		mf.mesh = nmesh;

		UpdateCollider();
		GenerateCentre();
	}


	/// <summary>
	/// The border point scaled by 1/3.4 and mirrored through the origin, then scaled by ste
	/// (appearing) or 1-ste (disappearing), with z set to 1. bord (6.8, 3.4) appearing at ste 0.5
	/// gives (-1, -0.5, 1).
	/// </summary>
	Vector3 TransfoCentre(int i, float ste) {
		Vector2 bordi = bord[i] / 3.4f;

		if(centre==CentreState.appearing) { 
			return (Vector3)(-ste * bordi) + Vector3.forward;
		}
		else if(centre==CentreState.disappearing) {
			return (Vector3)(-(1-ste) * bordi) + Vector3.forward;
		}
		else return (Vector3)(-bordi) + Vector3.forward;
	}

	// WOBBLE
	public void Wobble(Vector3 centre, float strength=0.5f, bool isCentre=false) {
		// Ignored during transitions. Finds the nearest vertex within squared distance 10000; the
		// parameter centre hides the field of that name.
		if(isTableInit)
			return;

		int closestVert = -1;
		float lastSqDist = 10000f;
		int idVertClose = 0;

		if(isCentre) {
			for(int i=0; i<vertsCentre.Length; i++) {
				float sqdist = Vector3.SqrMagnitude(vertsCentre[i]-centre);
				if(sqdist < lastSqDist) {
					closestVert = i;
					lastSqDist = sqdist;
				}
			}
		}
		else {
			for(int i=0; i<refIdVert.Length; i++) {
				float sqdist = Vector3.SqrMagnitude(verts[refIdVert[i]]-centre);
				if(sqdist < lastSqDist) {
					closestVert = refIdVert[i];
					idVertClose = i;
					lastSqDist = sqdist;
				}
			}
		}

		if(closestVert == -1) return;

		// Strength, vertex index and border index travel packed in a Vector3, since a coroutine
		// started by name takes one argument.
		if(isCentre) StartCoroutine("WobblingCentre",new Vector3(strength,closestVert,idVertClose));
		else StartCoroutine("Wobbling",new Vector3(strength,closestVert,idVertClose));
	}

	IEnumerator Wobbling(Vector3 data) { // TABLE DEFORMATION ON CONTACT
		isWobbling = true;
		float strength = data.x;
		int centreVert = (int)data.y;
		int centreIdVert = (int)data.z;
		float t = 0.2f;

		// Number of vertices reached: strength 0.5 with nbBord 43 gives round(10.75) = 11.
		int[] orderedIds = new int[Mathf.RoundToInt(strength*nbBord*.5f)];
		orderedIds[0] = centreVert;

		int nextId = centreIdVert;
		int sens = 1;
		// Offsets alternate sides: from border index c the order is c, c+1, c-1, c+2, c-2, wrapped
		// with Repeat.
		for(int i=1; i<orderedIds.Length; i++) { // go right then left of centreVert
			nextId += i*sens;
			orderedIds[i] = refIdVert[(int)Mathf.Repeat(nextId,refIdVert.Length)];
			sens = (sens==1) ? -1 : 1;
		}

		nverts = mf.sharedMesh.vertices;
		int[] tris = mf.sharedMesh.triangles;
		Vector2[] uvs = mf.sharedMesh.uv;
		float propa = 1f;

		// The front propa advances one entry per frame; entry i follows sin(2π(propa-i)/8) while
		// propa-i is under 11, with peak strength*0.2/(0.2+0.5t³): strength 0.5 at t=1 gives
		// 0.1/0.7 ≈ 0.14. It runs about 2.8 s, t going from 0.2 to 3.
		while(t < 3) { // PROPAGATES OUTWARDS
			for(int i=0; i<orderedIds.Length; i++) {
				if(i < propa) {
					float step = propa-i;
					if(step < 11) {
						float amount = Mathf.Sin(2*Mathf.PI*step/8) * strength * 0.2f /(0.2f+t*t*t*.5f);
						Vector3 oriVert = verts[orderedIds[i]];
						// Displacement is applied to the rest position each frame, not
						// accumulated, and points away from the world origin.
						nverts[orderedIds[i]] = oriVert + oriVert.normalized * amount;
					}
				}
			}

			propa+=1;

			t += Time.deltaTime;

			Mesh mesh = mf.sharedMesh;

			if(mf)
				DestroyImmediate(mesh, true);

			Mesh nmesh = new Mesh();

			nmesh.vertices = nverts;
			nmesh.triangles = tris;
			
			nmesh.uv = uvs;
			nmesh.RecalculateNormals();
			
			mf.mesh = nmesh;
			yield return 0;
		}

		isWobbling = false;
	}

	/// <summary>
	/// Same wave on the centre mesh, but the ids are raw centre vertex indices wrapped by nbBord,
	/// and the push points toward the origin.
	/// </summary>
	IEnumerator WobblingCentre(Vector3 data) { // TABLE DEFORMATION ON CONTACT Centre
		isWobbling = true;
		float strength = data.x;
		int centreVert = (int)data.y;
		float t = 0.2f;

		int[] orderedIds = new int[Mathf.RoundToInt(strength*nbBord*.5f)];
		orderedIds[0] = centreVert;

		int nextId = centreVert;
		int sens = 1;
		for(int i=1; i<orderedIds.Length; i++) { // go right then left of centreVert
			nextId += i*sens;
			orderedIds[i] = (int)Mathf.Repeat(nextId,nbBord);
			sens = (sens==1) ? -1 : 1;
		}

		nvertsCentre = centreFilter.sharedMesh.vertices;
		int[] tris = centreFilter.sharedMesh.triangles;
		Vector2[] uvs = centreFilter.sharedMesh.uv;
		float propa = 1f;

		while(t < 3) { // PROPAGATES OUTWARDS
			for(int i=0; i<orderedIds.Length; i++) {
				if(i < propa) {
					float step = propa-i;
					if(step < 11) {
						float amount = Mathf.Sin(2*Mathf.PI*step/8) * strength * 0.2f /(0.2f+t*t*t*.5f);
						Vector3 oriVert = vertsCentre[orderedIds[i]];
						nvertsCentre[orderedIds[i]] = oriVert - oriVert.normalized * amount;
					}
				}
			}

			propa+=1;

			t += Time.deltaTime;

			Mesh mesh = centreFilter.sharedMesh;

			if(centreFilter)
				DestroyImmediate(mesh, true);

			Mesh nmesh = new Mesh();

			nmesh.vertices = nvertsCentre;
			nmesh.triangles = tris;
			
			nmesh.uv = uvs;
			nmesh.RecalculateNormals();
			
			centreFilter.mesh = nmesh;
			yield return 0;
		}
		isWobbling = false;
	}
}
