/*
 * Persistent singleton, reached through SocialAct.diff, that signs in to Google Play Games at
 * start. It reports achievements and scores under ids mapped from a text resource, and opens
 * leaderboards. Share builds an Android ACTION_SEND chooser with the text and store link. With a
 * screenshot, ShareScreen hides the end screen or the score button, then waits for
 * TouchAct.diff.OnPost to deliver a texture to DoCapture. DoCapture saves the texture as a PNG,
 * restores the hidden UI, unsubscribes itself and attaches the file to the share intent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine.SocialPlatforms.GameCenter;


public class SocialAct : MonoBehaviour {

	public static SocialAct diff;

	bool _capture = false;


	string toshare;

	bool _twitteronly = false;

	bool leftApp = false;

	bool noInter = false;

	Diffusion socialPlug;

	Dictionary<string,string> androidIds;

	/// <summary>
	/// Looks up an id in a lazily loaded map. A cache miss rebuilds the map from "system/android",
	/// one whitespace-separated pair per line. Lines with fewer than two tokens are skipped, and
	/// unknown ids come back as "0".
	/// </summary>
	string AndroidIds(string iosId) {
		if(androidIds != null && androidIds.ContainsKey(iosId)) { 
			return androidIds[iosId]; 
		}
		androidIds = new Dictionary<string, string>();
		TextAsset texte = (TextAsset)Resources.Load("system/android", typeof(TextAsset));
		string[] iaids = texte.text.Split('\n');
		foreach(string iaid in iaids) {
			// A null separator array splits on any whitespace, and RemoveEmptyEntries drops
			// blanks, so stray spaces or carriage returns do not produce tokens.
			string[] vals = iaid.Split((char[])null,System.StringSplitOptions.RemoveEmptyEntries);
			if(vals.Length < 2) {
				continue;
			}
			androidIds.Add(vals[0],vals[1]);
		}
		if(androidIds.ContainsKey(iosId)) { 
			return androidIds[iosId]; 
		}
		return "0";
	}


	/// <summary>
	/// Read by OpenTwitterPage to tell whether an opened URL took the app to the background.
	/// </summary>
	void OnApplicationPause() {
		leftApp = true;
	}


	void Awake() {
		// Set before DontDestroyOnLoad so other scripts can call SocialAct.diff across scene
		// loads.
		diff = this;
		DontDestroyOnLoad(gameObject);
		socialPlug = GetComponent<Diffusion>();
	}

	void Start () {
		// Activate the Google Play Games platform
		PlayGamesPlatform.Activate();
		// Authenticate and register a ProcessAuthent callback
		// This call needs to be made before we can proceed to other calls in the Social API
		Social.localUser.Authenticate (ProcessAuthent);

	}

	void ProcessAuthent(bool success) {
		if (success) {
			GameCenterPlatform.ShowDefaultAchievementCompletionBanner (true);
		}
	}

	/// <summary>
	/// The id is mapped before the sign-in check. Until authentication succeeds, progress and
	/// scores are dropped without being queued.
	/// </summary>
	public void AddAchieve(string achieveID,double percent = 100.00f) {
		achieveID = AndroidIds(achieveID);
		if (!Social.localUser.authenticated) {
			return;
		}
		Social.ReportProgress (achieveID, percent, (bool success) => {
			if(success) {
			}
		});
	}

	public void AddScore(string boardID, int score) {
		boardID = AndroidIds (boardID);
		if (!Social.localUser.authenticated) {
			return;
		}
		Social.ReportScore (score, boardID, (bool success) => {
			if(success) {
			}
		});
	}

	/// <summary>
	/// With withscreen set, sharing is deferred to the next posted capture; otherwise the text
	/// chooser opens at once.
	/// </summary>
	public void Share(string text, bool withscreen, bool twitter = false) {
		string url="http://play.google.com/store/apps/details?id=com.Fentafen.Billard";
		_twitteronly = twitter;
		if(withscreen) { 
			StartCoroutine(ShareScreen(text, url));
		}
		else {
			AndroidJavaClass intentObj = new AndroidJavaClass("android.content.Intent");
			AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
			intentObject.Call<AndroidJavaObject>("setAction", intentObj.GetStatic<string>("ACTION_SEND"));
			intentObject.Call<AndroidJavaObject>("putExtra", intentObj.GetStatic<string>("EXTRA_TEXT"), text+" "+url);
			intentObject.Call<AndroidJavaObject>("setType", "text/plain");
			
			// later to open share menu:
			AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject jChooser = intentObj.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share");
			currentActivity.Call("startActivity", jChooser);
		}
	}


	/// <summary>
	/// Tries the app URL first. If no pause happened within one second, the web intent page is
	/// opened instead, and leftApp is cleared for the next attempt.
	/// </summary>
	IEnumerator OpenTwitterPage() {
		leftApp = false;
		Application.OpenURL("twitter://post?message="+WWW.EscapeURL("@MagicShotScore"));
		yield return new WaitForSeconds(1f);
		if(leftApp) {
			leftApp = false;
		}
		else {
			Application.OpenURL("https://twitter.com/intent/tweet?screen_name=MagicShotScore");
		}
	}

	/// <summary>
	/// noInter stays true unless the end screen was showing. That tells DoCapture whether to bring
	/// back the end screen or the score button after the capture.
	/// </summary>
	IEnumerator ShareScreen(string text, string url) {
		noInter = true;
		if(EndScreen.diff && EndScreen.diff.gameObject.activeSelf) {
			noInter = false;
			TouchAct.diff.isUIOnly = false;
			EndScreen.diff.gameObject.SetActive(false);
		}
		ScoreAct.diff.twitterBut.SetActive(false);
		// Waits one frame so the hidden UI is gone before a texture is posted.
		yield return 0;
		toshare = text + " " + url;
		// DoCapture removes itself after one capture, so each share sends exactly one image.
		TouchAct.diff.OnPost += DoCapture;
	}

	static System.Action<bool> kk;

	static System.Action<bool> kl;

	void DoCapture(Texture2D texture) {
		// A timestamp in the file name keeps each share's PNG separate within the app's persistent
		// data folder.
		string rpath = Application.persistentDataPath+"/share"+System.DateTime.Now.ToString("yyyy-MM-dd-HHmmss")+".png";
		byte[] bytes = texture.EncodeToPNG();
		System.IO.FileStream file = System.IO.File.Open(rpath, System.IO.FileMode.Create);
		System.IO.BinaryWriter binary = new System.IO.BinaryWriter(file);
		binary.Write(bytes);
		file.Close();
		if(!noInter) {
			TouchAct.diff.isUIOnly = true;
			EndScreen.diff.gameObject.SetActive(true);
		}
		else {
			ScoreAct.diff.twitterBut.SetActive(true);
		}
		TouchAct.diff.OnPost -= DoCapture;
		print("underway to capture");

		AndroidJavaClass intentObj = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
		intentObject.Call<AndroidJavaObject>("setAction", intentObj.GetStatic<string>("ACTION_SEND"));
		AndroidJavaClass uriObj = new AndroidJavaClass("android.net.Uri");
		// A file URI to the saved PNG, sent as EXTRA_STREAM next to the text.
		AndroidJavaObject uri =  uriObj.CallStatic<AndroidJavaObject>("parse", "file://"+rpath);
		
		
		intentObject.Call<AndroidJavaObject>("putExtra", intentObj.GetStatic<string>("EXTRA_TEXT"), toshare);
		intentObject.Call<AndroidJavaObject>("putExtra", intentObj.GetStatic<string>("EXTRA_STREAM"), uri);
		intentObject.Call<AndroidJavaObject>("setType", "image/png");
		
		// later to open share menu:
		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject jChooser = intentObj.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share");
		currentActivity.Call("startActivity", jChooser);
	}
	
	public void SetRank(int mode, TextMesh target, int nscore) {

		target.text = "nc";
	}


	/// <summary>
	/// Inside a game, opens the current mode's board, for example mode 2 maps the key "mode2";
	/// otherwise opens the general leaderboard view.
	/// </summary>
	public void ShowTrophee () {
		if(ScoreAct.diff) {
			int mode = ScoreAct.diff.mode;
			PlayGamesPlatform.Instance.ShowLeaderboardUI(AndroidIds("mode"+mode));
		}
		else {
			Social.ShowLeaderboardUI();
		}
	}
}
