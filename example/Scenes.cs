// The host's scenes and prefabs, built from code as the engine's editor would have saved them:
// only the objects, components and field values that the game's scripts use. Art and sound are
// blank placeholders.
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Every builder here runs inside Engine.LoadScene or Engine.AddAsset. LoadScene wakes a scene's
/// new scripts only after its builder returns, and only those active in the hierarchy. So fields
/// set after AddComponent are in place before Awake, and anything switched off at the end of a
/// builder is not woken at load.
/// </summary>
public static class Scenes
{
	// Layers: 0 default (red, orange and blue balls, walls), 2 Ignore Raycast (game taps),
	// 5 UI, 8 table, 9 white ball, 10 options.
	const int GameTaps = 2, UI = 5, Table = 8, White = 9, Options = 10;

	/// <summary>
	/// Must run before any scene loads: the scenes are looked up by these names, and Frenchy
	/// fetches the billeOn prefab through Resources.Load.
	/// </summary>
	public static void Register()
	{
		Engine.AddScene("title", Title);
		Engine.AddScene("menu", Menu);
		Engine.AddScene("frenchy", Frenchy);
		Engine.AddAsset("system/social", () => { var go = new GameObject("social"); go.AddComponent<SocialAct>(); go.AddComponent<Diffusion>(); return go; });
		Engine.AddAsset("system/nomusicbox", () => MusicBox(-1));
		// AddAsset runs each maker at once, so one box per mode is built here, under the paths
		// system/jukebox0 to system/jukebox3.
		for (int mode = 0; mode < 4; mode++) { int m = mode; Engine.AddAsset("system/jukebox" + m, () => MusicBox(m)); }
		// Registers fourteen table sounds, sounds0/0 to sounds0/13, each 2 s long.
		for (int form = 0; form < 14; form++) { int f = form; Engine.AddAsset("sounds0/" + f, () => Clip("table" + f, 2)); }
		foreach (string sound in new[] { "openm", "closem" }) Engine.AddAsset("sounds/" + sound, () => Clip(sound, 0.5f));
		// A prefab root: a sprite at the origin with an Animator, which ScoreAct receives as
		// billeOn in Frenchy.
		Engine.AddAsset("billeOn", () => { var go = Sprite("billeOn", Vector3.zero).gameObject; go.AddComponent<Animator>(); return go; });
	}

	/// <summary>
	/// Layer and tag are set in the initializer; the parent is attached only after the position is
	/// set.
	/// </summary>
	static GameObject Obj(string name, Vector3 position, Transform parent = null, int layer = 0, string tag = "Untagged")
	{
		var go = new GameObject(name) { layer = layer, tag = tag };
		go.transform.position = position;
		if (parent != null) go.transform.parent = parent;
		return go;
	}

	static SpriteRenderer Sprite(string name, Vector3 position, Transform parent = null, int layer = 0, string tag = "Untagged") =>
		Obj(name, position, parent, layer, tag).AddComponent<SpriteRenderer>();

	/// <summary>
	/// The MeshRenderer makes the text count as visible: Program's show command skips objects with
	/// no enabled Renderer.
	/// </summary>
	static TextMesh Text(string name, Vector3 position, Transform parent = null)
	{
		GameObject go = Obj(name, position, parent);
		go.AddComponent<MeshRenderer>();
		return go.AddComponent<TextMesh>();
	}

	// A tappable object: tagged "but" so that TapAct bounces it and runs tapLate.
	static T Button<T>(string name, Vector3 position, int layer, Transform parent = null, float size = 4) where T : TapAct
	{
		GameObject go = Sprite(name, position, parent, layer, "but").gameObject;
		var box = go.AddComponent<BoxCollider2D>();
		box.isTrigger = true;
		// The trigger box is twice as wide as it is tall: the default size 4 gives 8 by 4, and
		// size 2 gives 4 by 2.
		box.size = new Vector2(size * 2, size);
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Opens with the smooth curve and closes with the linear one. The menu items pass display
	/// false; their TextMesh is added by Menu.
	/// </summary>
	static AutoText Slide(GameObject go, Cotes direction, bool display = true)
	{
		var auto = go.AddComponent<AutoText>();
		auto.direction = direction;
		auto.openTween = Tweens.smooth;
		auto.closeTween = Tweens.linear;
		auto.DisplayText = display;
		return auto;
	}

	/// <summary>
	/// Every scene starts with this rig.
	/// </summary>
	static TouchAct CameraRig()
	{
		// The MainCamera tag lets Camera.main find this camera, which Program.Drag needs to turn
		// world points into screen points.
		GameObject go = Obj("camera", new Vector3(0, 0, -10), null, 0, "MainCamera");
		var cam = go.AddComponent<Camera>();
		// An orthographic size is half the view's height, so the camera shows 60 world units top
		// to bottom.
		cam.orthographicSize = 30;
		cam.backgroundColor = Color.black;
		go.AddComponent<AudioSource>();
		var touch = go.AddComponent<TouchAct>();
		touch.enviroSound = go.GetComponent<AudioSource>();
		// Masks are bit sets of layer numbers. 1<<2 | 1<<5 | 1<<10 = 4 + 32 + 1024 = 1060 covers
		// game taps, UI and options. The UI mask, 32 + 1024 = 1056, leaves out game taps. The
		// options mask is 1024 alone.
		touch.rayLayer = 1 << GameTaps | 1 << UI | 1 << Options;
		touch.rayUILayer = 1 << UI | 1 << Options;
		touch.rayOptionsLayer = 1 << Options;
		// Each scene gets its own speech object. SpeechAct's Awake makes it the static diff and
		// reads system/speech; it runs after font has been set here.
		Obj("speech", Vector3.zero).AddComponent<SpeechAct>().font = new Font();
		// At z -9 the spinner is nearer the camera than anything else in these scenes, the end
		// screen at -8 included.
		touch.Spinner = Sprite("spinner", new Vector3(0, 0, -9)).gameObject;
		touch.Spinner.SetActive(false);
		return touch;
	}

	/// <summary>
	/// Mode -1 builds the silent box, named nomusicbox: Loops gives it empty beat and channel
	/// arrays, though it still gets the select sound and the main loop.
	/// </summary>
	static GameObject MusicBox(int mode)
	{
		var go = new GameObject(mode < 0 ? "nomusicbox" : "jukebox" + mode);
		go.AddComponent<AudioSource>();
		var box = go.AddComponent<JukeBox>();
		box.mode = mode;
		AudioSource Channel(string name) => Obj(name, Vector3.zero, go.transform).AddComponent<AudioSource>();
		box.Channels = new[] { Channel("channel1"), Channel("channel2"), Channel("channel3"), Channel("channel4") };
		box.Beat = Channel("beat");
		box.External = Channel("external");
		box.MasterMix = new AudioMixer();
		box.Snapshots = new AudioMixerSnapshot[5];
		for (int i = 0; i < 5; i++) box.Snapshots[i] = new AudioMixerSnapshot();
		box.selectSound = Clip("select", 0.2f);
		box.MainLoops = new[] { Clip("main", 8) };
		// Each loop set has clips of 1, 2, 4 and 8 seconds, named with those suffixes.
		AudioClip[] Loops(string name) => mode < 0 ? new AudioClip[0] : new[] { Clip(name + "1", 1), Clip(name + "2", 2), Clip(name + "4", 4), Clip(name + "8", 8) };
		box.Beats = Loops("beat");
		box.Channel1 = Loops("one");
		box.Channel2 = Loops("two");
		// Only the insane mode's box has the third and fourth channels.
		box.Channel3 = mode == 2 ? Loops("three") : new AudioClip[0];
		box.Channel4 = mode == 2 ? Loops("four") : new AudioClip[0];
		return go;
	}

	/// <summary>
	/// Makes a mono clip of seconds × 44100 samples at 44100 Hz, not streamed. The cast truncates,
	/// so 0.3 s gives 13230 samples.
	/// </summary>
	static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

	/// <summary>
	/// The title sprite at z 1 is on the game-tap layer, which the camera's rayLayer includes.
	/// </summary>
	static void Title()
	{
		CameraRig();
		var title = Sprite("title", new Vector3(0, 0, 1), null, GameTaps).gameObject;
		var box = title.AddComponent<BoxCollider2D>();
		box.isTrigger = true;
		// At 40 by 70, the trigger is taller than the 60 units in view.
		box.size = new Vector2(40, 70);
		title.AddComponent<TitleAct>().tarcol = new Color(0.1f, 0.4f, 0.3f);
	}

	static void Menu()
	{
		CameraRig();
		Obj("menuact", Vector3.zero).AddComponent<MenuAct>();
		Slide(Text("menutitle", new Vector3(0, 22, -1)).gameObject, Cotes.top);
		for (int id = 0; id < 4; id++)
		{
			// Four items at y 12, 4, -4 and -12, each with a 12 by 6 trigger. Even ids slide in
			// from the left and odd ids from the right.
			var item = Button<ItemAct>("item" + id, new Vector3(0, 12 - 8 * id, -1), UI, null, 6);
			item.id = id;
			// Each item carries a TextMesh beside its button sprite.
			item.gameObject.AddComponent<MeshRenderer>();
			item.gameObject.AddComponent<TextMesh>();
			Slide(item.gameObject, id % 2 == 0 ? Cotes.left : Cotes.right, false);
		}
		Button<TropheeBut>("trophy", new Vector3(-13, 26, -5), UI, null, 2);
		Button<ShareBut>("share", new Vector3(13, 0, -6), UI, null, 2).isTwitterOnly = true;

		// The options button is on the Options layer, the only layer in rayOptionsLayer. It gets a
		// circle trigger of radius 2 besides its 4 by 2 box.
		var option = Button<OptionBut>("options", new Vector3(13, 26, -5), Options, null, 2);
		option.gameObject.AddComponent<CircleCollider2D>().isTrigger = true;
		option.gameObject.GetComponent<CircleCollider2D>().radius = 2;
		// Only the rating, rules and credits buttons become children of the options button. The
		// title, the switches and both pages are roots.
		Transform o = option.transform;
		option.settingTitle = Text("settingtitle", new Vector3(0, 20, -5)).gameObject;
		option.ratingBut = Button<RatingBut>("rating", new Vector3(0, 10, -5), Options, o).gameObject;
		var rules = Button<PageBut>("rulesbut", new Vector3(0, 4, -5), Options, o);
		rules.page = Pages.rules;
		var credits = Button<PageBut>("creditsbut", new Vector3(0, -2, -5), Options, o);
		credits.page = Pages.credits;
		option.rulesBut = rules.gameObject;
		option.creditsBut = credits.gameObject;
		option.sfxBut = Switch("sfx", new Vector3(-6, -10, -5)).gameObject;
		option.musicBut = Switch("music", new Vector3(6, -10, -5)).gameObject;
		option.rulesPage = Obj("rulespage", new Vector3(0, 0, -5));
		// One row per mode, 0 to 3, spaced 8 units down from y 12. Each row's title sits 2 units
		// above the row and its text 1 unit below.
		for (int mode = 0; mode < 4; mode++)
		{
			var rule = Obj("rule" + mode, new Vector3(0, 12 - 8 * mode, -5), option.rulesPage.transform).AddComponent<RuleAct>();
			rule.mode = mode;
			rule.titre = Text("ruletitle" + mode, new Vector3(0, 14 - 8 * mode, -5), rule.transform);
			rule.texte = Text("ruletext" + mode, new Vector3(0, 11 - 8 * mode, -5), rule.transform);
		}
		option.creditPage = Obj("creditspage", new Vector3(0, 0, -5));
		Text("creditstext", new Vector3(0, 0, -5), option.creditPage.transform).gameObject.AddComponent<AutoText>();
		// Every options page starts inactive, so LoadScene does not wake them. Only the options
		// button itself is live at load.
		foreach (GameObject page in new[] { option.settingTitle, option.ratingBut, rules.gameObject, credits.gameObject, option.sfxBut, option.musicBut, option.rulesPage, option.creditPage })
			page.SetActive(false);
	}

	static SwitchAct Switch(string option, Vector3 position)
	{
		var sw = Button<SwitchAct>(option, position, Options);
		sw.option = option;
		// The on label sits 2 units left of the switch and the off label 2 units right, both 0.1
		// nearer the camera. Their backgrounds lie 0.1 farther away, behind them.
		sw.onRend = Text(option + "on", position + new Vector3(-2, 0, -0.1f), sw.transform);
		sw.offRend = Text(option + "off", position + new Vector3(2, 0, -0.1f), sw.transform);
		sw.onBackRend = Sprite(option + "onback", position + new Vector3(-2, 0, 0.1f), sw.transform);
		sw.offBackRend = Sprite(option + "offback", position + new Vector3(2, 0, 0.1f), sw.transform);
		// Label colours are white when on and grey when off. The background colours are green or
		// red, with black for the unlit side.
		sw.onCol = Color.white;
		sw.offCol = new Color(0.5f, 0.5f, 0.5f);
		sw.onOnBackCol = new Color(0.2f, 0.7f, 0.3f);
		sw.onOffBackCol = new Color(0.7f, 0.2f, 0.2f);
		sw.offBackCol = Color.black;
		return sw;
	}

	/// <summary>
	/// The tag also names the object and prefixes its children's names. Only the tag blanche sets
	/// isBlanche.
	/// </summary>
	static BilleAct Ball(string tag, Vector3 position, int layer, Color color)
	{
		SpriteRenderer sprite = Sprite(tag, position, null, layer, tag);
		GameObject go = sprite.gameObject;
		sprite.color = color;
		go.transform.localScale = new Vector3(2.8125f, 2.8125f, 1);
		go.AddComponent<CircleCollider2D>().radius = 0.2738f;
		go.GetComponent<CircleCollider2D>().sharedMaterial = new PhysicsMaterial2D { bounciness = 0.9f };
		var body = go.AddComponent<Rigidbody2D>();
		body.mass = 0.04f;
		body.drag = 1.3f;
		go.AddComponent<AudioSource>();
		var ball = go.AddComponent<BilleAct>();
		ball.isBlanche = tag == "blanche";
		ball.oriCol = color;
		// bandemask 1<<8 = 256 selects the table layer. billemask 1 selects layer 0 only, where
		// the red and orange balls are, so the white ball on layer 9 is left out.
		ball.bandemask = 1 << Table;
		ball.billemask = 1;
		ball.shape = go.transform;
		// The impact particles, aim point, three trail sprites, around and choc markers are all
		// children of the ball. The sprites start hidden.
		ball.impact = Obj(tag + "impact", position, go.transform).AddComponent<ParticleSystem>();
		ball.point = Sprite(tag + "point", position, go.transform);
		ball.point.enabled = false;
		ball.traine = new SpriteRenderer[3];
		for (int i = 0; i < 3; i++) { ball.traine[i] = Sprite(tag + "trail" + i, position, go.transform); ball.traine[i].enabled = false; }
		ball.around = Sprite(tag + "around", position, go.transform).transform;
		ball.choc = Sprite(tag + "choc", position, go.transform).transform;
		// The chained assignment hides both renderers at once.
		ball.around.GetComponent<Renderer>().enabled = ball.choc.GetComponent<Renderer>().enabled = false;
		ball.bande = Clip("bande", 0.3f);
		ball.contact = Clip("contact", 0.2f);
		return ball;
	}

	/// <summary>
	/// Every game object the controller and the score refer to is built here. Several start
	/// inactive so that the scene load does not wake them.
	/// </summary>
	static void Frenchy()
	{
		CameraRig();

		// The controller's 40 by 70 pad on the game-tap layer catches taps across the whole view.
		GameObject control = Obj("controller", Vector3.zero, null, GameTaps);
		var pad = control.AddComponent<BoxCollider2D>();
		pad.isTrigger = true;
		pad.size = new Vector2(40, 70);
		control.AddComponent<AudioSource>();
		var controller = control.AddComponent<ControllerAct>();

		// The pause object is a 4 by 4 trigger at the origin, also on the game-tap layer, and
		// holds the ScoreAct.
		GameObject pause = Sprite("pause", Vector3.zero, null, GameTaps).gameObject;
		var pauseBox = pause.AddComponent<BoxCollider2D>();
		pauseBox.isTrigger = true;
		pauseBox.size = new Vector2(4, 4);
		pause.AddComponent<AudioSource>();
		var score = pause.AddComponent<ScoreAct>();

		// One physics material is shared by the table edge, the centre piece and the generator's
		// bordPhy.
		var bordPhy = new PhysicsMaterial2D();
		GameObject table = Obj("table", Vector3.zero, null, Table, "bande");
		table.AddComponent<MeshRenderer>().sharedMaterial = new Material { color = new Color(0.3f, 0.2f, 0.1f) };
		table.AddComponent<MeshFilter>();
		table.AddComponent<PolygonCollider2D>().sharedMaterial = bordPhy;
		var generator = table.AddComponent<TableGenerator>();
		generator.taille = 0.8f;
		generator.centre = TableGenerator.CentreState.invisible;
		generator.bordPhy = bordPhy;
		generator.insaneMat = new Material();
		generator.insaneTapisMat = new Material();
		generator.decayMat = new Material();
		generator.meditMat = new Material();
		generator.partMat = new Material();
		// The centre piece is on the table layer too, so bandemask and onlytable hit it as they
		// hit the edge.
		GameObject centre = Obj("centre", Vector3.zero, null, Table, "centre");
		centre.AddComponent<MeshRenderer>();
		generator.centreFilter = centre.AddComponent<MeshFilter>();
		generator.centreCollider = centre.AddComponent<PolygonCollider2D>();
		generator.centreCollider.sharedMaterial = bordPhy;
		// The cloth lies at z 2, behind the table texts at z 1.
		generator.tapisrend = Sprite("tapis", new Vector3(0, 0, 2));
		generator.tapisrend.material.color = new Color(0.1f, 0.5f, 0.3f);
		generator.nbtableTxt = Text("tablenb", new Vector3(0, 0, 1));
		generator.bonusTxt = Text("bonus", new Vector3(0, -3, 1));

		// White at (0, -8) on its own layer; red at (-3, 6) and orange at (3, 10) on layer 0.
		BilleAct blanche = Ball("blanche", new Vector3(0, -8, 0), White, Color.white);
		BilleAct rouge = Ball("rouge", new Vector3(-3, 6, 0), 0, new Color(0.9f, 0.1f, 0.1f));
		BilleAct orange = Ball("orange", new Vector3(3, 10, 0), 0, new Color(1, 0.6f, 0));
		// The red ball gets a spring joint that starts disabled.
		rouge.gameObject.AddComponent<SpringJoint2D>().enabled = false;
		score.scDist = blanche.gameObject.AddComponent<CalcDist>();
		// The blue ball copies a ball's scale, collider radius, mass and drag. It has no BilleAct
		// and no bounce material, sits on layer 0, and starts inactive.
		GameObject blue = Sprite("bleu", new Vector3(0, 14, 0)).gameObject;
		blue.transform.localScale = blanche.transform.localScale;
		blue.AddComponent<CircleCollider2D>().radius = 0.2738f;
		blue.AddComponent<Rigidbody2D>().mass = 0.04f;
		blue.GetComponent<Rigidbody2D>().drag = 1.3f;
		score.scBleu = blue.AddComponent<BlueAct>();
		score.scBleu.scBlanche = blanche;
		blue.SetActive(false);

		BordAct Wall(Cotes cote)
		{
			GameObject go = Obj("bord" + cote, Vector3.zero);
			// Walls are 200 by 40 boxes for top and bottom and 40 by 200 boxes for the sides, all
			// built at the origin on layer 0.
			go.AddComponent<BoxCollider2D>().size = cote == Cotes.top || cote == Cotes.bottom ? new Vector2(200, 40) : new Vector2(40, 200);
			var bord = go.AddComponent<BordAct>();
			bord.cote = cote;
			return bord;
		}
		score.scTop = Wall(Cotes.top);
		score.scLeft = Wall(Cotes.left);
		score.scBottom = Wall(Cotes.bottom);
		score.scRight = Wall(Cotes.right);

		score.scBlanche = blanche;
		score.scRouge = rouge;
		score.scOrange = orange;
		score.achieveMedit = new System.Collections.Generic.List<int> { 3, 10 };
		score.scoreTxt = Text("score", Vector3.zero);
		score.scoreTxt.text = "0";
		score.plusTxt = Text("plus", Vector3.zero);
		score.compteurTxt = Text("counter", Vector3.zero);
		score.compteurTxt.GetComponent<Renderer>().enabled = false;
		score.cityTxt = Text("city", Vector3.zero);
		score.nbtableTxt = Text("tables", new Vector3(0, -27, -1));
		score.nbbilles = Obj("slots", Vector3.zero).transform;
		// This reads the billeOn asset that Register added; without Register it is missing.
		score.billeOn = (GameObject)Resources.Load("billeOn");
		score.looseSlot = Clip("looseslot", 1);
		score.looseBall = Clip("looseball", 1);
		score.gainBall = Clip("gainball", 1);
		score.endPurity = Clip("endpurity", 2);
		score.endInsanity = Clip("endinsanity", 2);

		// All three tutorial objects start inactive.
		score.tuto = Text("tutotext", new Vector3(0, -16, -1)).gameObject;
		Sprite("tuto", new Vector3(0, -12, -1), score.tuto.transform);
		score.tuto.SetActive(false);
		score.tuto2 = Obj("tuto2", new Vector3(0, -16, -1));
		Sprite("tuto", new Vector3(0, -12, -1), score.tuto2.transform).gameObject.SetActive(false);
		score.tuto2.SetActive(false);
		score.tuto3 = Obj("tuto3", new Vector3(0, -16, -1));
		Text("tuto3text", new Vector3(0, -16, -1), score.tuto3.transform);
		score.tuto3.SetActive(false);

		// One share button serves both the score and the end screen. It is passed to EndScreen
		// below, so both hold the same object.
		var share = Button<ShareBut>("share", Vector3.zero, UI, null, 2);
		share.isTwitterOnly = true;
		score.twitterBut = share.gameObject;
		share.gameObject.SetActive(false);

		// These arrays follow billeSc's order: 0 white, 1 red, 2 orange. Each arrow i has shaft
		// and head sprites as children.
		controller.billeSc = new[] { blanche, rouge, orange };
		controller.fleche = new GameObject[3];
		controller.ligne = new Transform[3];
		controller.tete = new Transform[3];
		for (int i = 0; i < 3; i++)
		{
			controller.fleche[i] = Obj("arrow" + i, Vector3.zero);
			controller.ligne[i] = Sprite("shaft" + i, Vector3.zero, controller.fleche[i].transform).transform;
			controller.tete[i] = Sprite("head" + i, Vector3.zero, controller.fleche[i].transform).transform;
			controller.fleche[i].SetActive(false);
		}
		controller.impact1 = Sprite("impact1", Vector3.zero).gameObject;
		controller.impact2 = Sprite("impact2", Vector3.zero).gameObject;
		controller.impact1.GetComponent<Renderer>().enabled = controller.impact2.GetComponent<Renderer>().enabled = false;
		controller.colBlanche = Color.white;
		// any = 1 | 256 = 257, layer 0 and the table. onlytable = 256, the table alone.
		controller.any = 1 | 1 << Table;
		controller.onlytable = 1 << Table;
		controller.launch = Clip("launch", 0.5f);

		score.endScreen = EndScreen(share.gameObject);
	}

	/// <summary>
	/// The end screen at z -8 is built inside the root. The root is switched off at the end, so
	/// none of its scripts wake at load.
	/// </summary>
	static GameObject EndScreen(GameObject share)
	{
		GameObject root = Obj("endscreen", new Vector3(0, 0, -8));
		Transform t = root.transform;
		var end = root.AddComponent<EndScreen>();
		// The title closes by sliding up and then deactivates its parent, the whole end screen.
		Slide(Text("pausetitle", new Vector3(0, 22, -8), t).gameObject, Cotes.top).UnactiveParentOnClose = true;
		end.modeTxt = Text("mode", new Vector3(0, 16, -8), t);
		end.tablenameTxt = Text("tablename", new Vector3(0, 10, -8), t);
		end.tablenameTxt.gameObject.SetActive(false);
		GameObject block = Obj("scoreblock", new Vector3(0, 10, -8), t);
		end.scoreTxt = Text("endscore", new Vector3(0, 10, -8), block.transform);
		end.nbtableTxt = Text("endtables", new Vector3(0, 6, -8), t);
		end.nbshotTxt = Text("endshots", new Vector3(0, 3, -8), t);
		end.nbrankTxt = Text("endrank", new Vector3(0, 0, -8), t);
		end.titre = Obj("gameover", new Vector3(0, 26, -8), t).AddComponent<Animator>();
		// The resume and retry buttons share one spot, (0, -6).
		end.resumeBut = Button<ResumeBut>("resume", new Vector3(0, -6, -8), UI, t).gameObject;
		end.retryBut = Button<RetryBut>("retry", new Vector3(0, -6, -8), UI, t).gameObject;
		Button<MainMenuBut>("mainmenu", new Vector3(0, -14, -8), UI, t);
		Button<TropheeBut>("trophy", new Vector3(-10, -14, -8), UI, t, 2);
		end.twitterBut = share;
		// Four colours, one per mode 0 to 3.
		end.modeColor = new[] { new Color(0.2f, 0.6f, 1), new Color(1, 0.8f, 0.2f), new Color(1, 0.2f, 0.3f), new Color(0.5f, 1, 0.4f) };
		root.SetActive(false);
		return root;
	}
}
