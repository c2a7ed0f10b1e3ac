/*
 * Generates layered background music by scheduling clips on the audio DSP clock, and plays one-off
 * sound effects. At Start, every clip is sorted by its length relative to the first main loop. The
 * Mix coroutine then chooses, for each loop period, a main loop and a sequence of clips for each
 * channel, using values Utils returns for string keys. All of these are scheduled at one shared
 * nextEventTime so the channels stay aligned. A second coroutine cycles the mixer snapshot
 * weights, which MenuOn overrides and MenuOff restores.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;

public static class CoroutineUtil {
	/// <summary>
	/// Yields every frame until the given number of unscaled seconds has passed, so the wait keeps
	/// running while Time.timeScale is zero.
	/// </summary>
	public static IEnumerator WaitForRealSeconds(float time) {
		float start = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < start + time) {
			yield return null;
		}
	}
}

public class JukeBox : MonoBehaviour {
	private float oriMainOdd, oriDrumsOdd, oriChannel1Odd, oriChannel2Odd;
	/// <summary>
	/// Thresholds that Mix compares against per-loop values; a higher threshold makes its channel
	/// play more often, and IncreaseOdd pushes them toward 1.
	/// </summary>
	[Range(0.0f, 1.0f)]
	public float mainOdd = 0.5f, drumsOdd = 0.7f, channel1Odd = 0.6f, channel2Odd = 0.4f;
	/// <summary>
	/// Seconds taken off each loop period so the next loop starts slightly early; DoPlaySequence
	/// splits this amount across a sequence's clips.
	/// </summary>
	public float cst = 0.06f;
	/// <summary>
	/// A mode of -1 disables Mix; mode 2 adds channels 3 and 4 and needs six buckets.
	/// </summary>
	public int mode;
	public static JukeBox diff;

	public AudioSource[] Channels;
	public AudioSource Beat;
	public AudioSource External;
	AudioSource MainLoop;
	public AudioMixer MasterMix;
	public AudioClip selectSound;
	public AudioMixerSnapshot[] Snapshots;

	/// <summary>
	/// Groups of three, each a permutation of 0, 1 and 2. Mix reads from an offset that is a
	/// multiple of three plus the loop's position in its group.
	/// </summary>
	int[]
	abc = new int[] {0,1,2,1,0,2,1,2,0,2,1,0,1,2,0,2,0,1,2,1,2,0,2,0};
	int abcInd;
	public double loopLength = 10.0;
	public AudioClip[] MainLoops, Beats, Channel1, Channel2, Channel3, Channel4;
	
	/// <summary>
	/// Buckets for each channel index (0 main, 1 beats, 2 to 5 channels) of clips lasting an
	/// eighth, quarter, half or all of the reference loop.
	/// </summary>
	List<AudioClip>[]
	huitieme = new List<AudioClip>[4],
	quarter = new List<AudioClip>[4],
	half = new List<AudioClip>[4],
	full = new List<AudioClip>[4];

	bool nosfx;
	bool nomusic;
	bool isPaused = false;

	/// <summary>
	/// The gameplay snapshot weights; MenuOff restores whatever ChangeWeights last set here.
	/// </summary>
	float[] weights = new float[]{0, 1, 0, 0, 0};

	void Awake() {
		MainLoop = GetComponent<AudioSource>();
		
		diff = this;

		// GetInt returns 0 for a missing key, so sound stays on unless the preference was stored
		// as -1.
		if (PlayerPrefs.GetInt("sfx") == -1) {
			nosfx = true;
		}
		// nomusic only gates PlayTable; whether Mix runs is decided by mode in Start.
		if (PlayerPrefs.GetInt("music") == -1 || mode == -1) {
			nomusic = true;
		}
	}

	void Start() {
		// Must run before Mix, because SetSequ reads the buckets.
		SortSounds();
		if (mode > -1)
			StartCoroutine ("Mix");
		StartCoroutine ("ChangeWeights");
	}

	/// <summary>
	/// Moves each threshold 2% of the remaining distance toward 1; for example, mainOdd goes from
	/// 0.5 to 0.51.
	/// </summary>
	public void IncreaseOdd() {
		float lerp = 0.02f;
		mainOdd = Mathf.Lerp(mainOdd, 1, lerp);
		drumsOdd = Mathf.Lerp(drumsOdd, 1, lerp);
		channel1Odd = Mathf.Lerp(channel1Odd, 1, lerp);
		channel2Odd = Mathf.Lerp(channel2Odd, 1, lerp);
	}

	void SortSounds() {
		// All sorting is relative to the first main loop, so MainLoops must not be empty.
		float large = MainLoops[0].length;
		
		int length = (mode == 2) ? 6 : 4;
		if (mode == 2) {
			huitieme = new List<AudioClip>[6];
			quarter = new List<AudioClip>[6];
			half = new List<AudioClip>[6];
			full = new List<AudioClip>[6];
		}
		for (int i = 0; i < length; i++) {
			full[i] = new List<AudioClip>();
			half[i] = new List<AudioClip>();
			quarter[i] = new List<AudioClip>();
			huitieme[i] = new List<AudioClip>();
		}

		//sort the main sounds
		for (int i = 0; i < MainLoops.Length; i++) {
			SortSound(MainLoops[i], large, 0);
		}

		//sort the beats
		for (int i = 0; i < Beats.Length; i++) {
			SortSound(Beats[i], large, 1);
		}

		//sort the channel sounds
		for (int i = 0; i < Channel1.Length; i++) {
			SortSound(Channel1[i], large, 2);
		}
		for (int i = 0; i < Channel2.Length; i++) {
			SortSound(Channel2[i], large, 3);
		}
		if (mode >= 2) {
			for (int i = 0; i < Channel3.Length; i++) {
				SortSound(Channel3[i], large, 4);
			}
			for (int i = 0; i < Channel4.Length; i++) {
				SortSound(Channel4[i], large, 5);
			}
		}
	}

	void SortSound(AudioClip clip, float large, int id) {
		//This is where we sort the sounds depending on their length
		int sizeOrder = Mathf.RoundToInt(8*clip.length/large);
		switch (sizeOrder) {
		case 8 :
			if (!full[id].Contains(clip))
				full[id].Add(clip);
			break;
		case 4 :
			if (!half[id].Contains(clip))
				half[id].Add(clip);
			break;
		case 2 :
			if (!quarter[id].Contains(clip))
				quarter[id].Add(clip);
			break;
		case 1 :
			if (!huitieme[id].Contains(clip))
				huitieme[id].Add(clip);
			break;
		default:
			break;
		}
	}

	public void Remove() {
		StopCoroutine("Mix");
		// The coroutine is stopped first so it cannot touch sources on the destroyed object.
		DestroyImmediate(gameObject);
	}

	public void PlaySource(AudioSource source, AudioClip clip, float delay = 0) {
		if (nosfx) return;
		source.clip = clip;
		source.PlayDelayed(delay);
	}
	public void PlaySource(AudioSource source) {
		if (nosfx) return;
		source.Play();
	}

	public void PlayTable(Schematic schema, float pitch = 1) {
		if (nomusic) return;
		// Loads the clip named by the enum's integer value. The pitch is set before PlayClip,
		// which is also gated by nosfx.
		AudioClip nclip = (AudioClip) Resources.Load("sounds0/" + (int) schema, typeof(AudioClip));
		External.pitch = pitch;
		PlayClip(nclip);
	}

	public void PlayClip(string nclip, float delay = 0) {
		AudioClip clip = (AudioClip) Resources.Load("sounds/" + nclip, typeof(AudioClip));
		// Resets the pitch that PlayTable may have changed.
		External.pitch = 1;
		PlayClip(clip, delay);
	}

	public void PlayClip(AudioClip clip, float delay = 0) {
		if (nosfx) return;
		External.clip = clip;
		Play(External, clip, true, delay);
	}

	public void PlaySelect() {
		PlayClip(selectSound);
	}

	IEnumerator Mix() {
		// The first yield waits one frame; the first loop is then scheduled 2 s ahead on the DSP
		// clock.
		yield return 0;
		int id = 0;
		bool offloop = false;
		double nextEventTime = AudioSettings.dspTime + 2.0;
		while (true) {
			// offloop is still true if nothing was made audible last loop, in which case id jumps
			// to a random value.
			if (offloop)
				id = Utils.RandInt(0, 10000);
			offloop = true;
			// rid is the loop's position in a group of six, and lid is the group base used in
			// keys; for example, id 13 gives rid 1 and lid 12. At rid 0, id is redrawn and lid
			// takes the new value.
			int rid = id%6;
			if (rid == 0)
				id = Utils.RandInt(0, 1000);
			int lid = id - rid;
			int sequstart = Utils.GetRange("sequstart"+lid, 0, 6)*3;
			int abcid = abc[sequstart+rid];
			float odds = Utils.GetFloat("odds" + lid + "loop" + abcid);
			//start mainloop
			int mid = Utils.GetRange("main" + lid + "loop" + abcid, 0, MainLoops.Length);   
			// The main loop is always scheduled and only muted, so its timing stays fixed. It is
			// audible when 1-odds < mainOdd: odds 0.7 gives 0.3 < 0.5.
			PlayMain(MainLoop, MainLoops[mid], true, nextEventTime);
			if (1-odds < mainOdd) {
				MainLoop.mute = false;
				offloop = false;
			} else {
				MainLoop.mute = true;
			}
			if (Utils.GetFloat("odds" + lid + "loop") < drumsOdd) {
				offloop = false;
				SetSequ(lid, abcid, 1, nextEventTime);
			}

			if (odds < channel1Odd) {
				offloop = false;
				SetSequ(lid, abcid, 2, nextEventTime);
			}

			// For odds in 0..1 this is |odds-0.5|. With odds 0.8 and channel2Odd 0.4, 0.3 < 0.2
			// fails, so channel 2 plays only when odds is near 0.5.
			if ((0.5f - Mathf.PingPong(odds, 0.5f)) < channel2Odd/2f) {
				offloop = false;
				SetSequ(lid, abcid, 3, nextEventTime);
			}

			// The extra channels join after 40 and 80 seconds of level time and do not clear
			// offloop.
			if (mode == 2) {
				float tim = Time.timeSinceLevelLoad;
				if (tim > 40) {
					SetSequ(lid, abcid, 4, nextEventTime);
				}
				if (tim > 80) {
					SetSequ(lid, abcid, 5, nextEventTime);
				}
			}

			// A 10 s loop with cst 0.06 puts the next event 9.94 s later.
			nextEventTime += MainLoops[0].length - cst;

			yield return 0;
			// Waits until 20 ms before the next event, then schedules the next loop.
			loopLength = nextEventTime - 0.02;
			while (AudioSettings.dspTime < loopLength) {
				yield return 0;
			}
			id ++;
		}
	}

	/// <summary>
	/// Fills a bar of eight eighths with clips. id must be between 0 and 5, otherwise chan stays
	/// null.
	/// </summary>
	void SetSequ(int lid, int abcid, int id, double nextevent) {
		AudioSource chan = null;
		AudioClip[] Channel = null;
		switch (id) {
		case 0:
			chan = MainLoop;
			Channel = MainLoops;
			break;
		case 1:
			chan = Beat;
			Channel = Beats;
			break;
		case 2:
			chan = Channels[0];
			Channel = Channel1;
			break;
		case 3:
			chan = Channels[1];
			Channel = Channel2;
			break;
		case 4:
			chan = Channels[2];
			Channel = Channel3;
			break;
		case 5:
			chan = Channels[3];
			Channel = Channel4;
			break;
		}
		List<AudioClip> clips = new List<AudioClip>();
		string chanName = chan.name;
		// i counts filled eighths, and lgmax narrows the bound passed to GetRange as the bar
		// fills.
		for (int i = 0; i < 8;) {
			int lgmax = 0;
			switch (i) {
			case 0:
			case 1:
			case 2:
			case 3:
			case 4:
				lgmax = 4;
				break;
			case 5:
				lgmax = 3;
				break;
			case 6:
				lgmax = 2;
				break;
			case 7:
				lgmax = 1;
				break;
			}
			int lenb = Utils.GetRange(chanName+"element"+lid+"loop"+abcid, 0, lgmax);
			// A value outside 0..3 retries the same position without advancing i.
			if (lenb < 0 || lenb > 3)
				continue;
			//try the chosen length first, then the next ones
			bool added = false;
			// If the chosen bucket is empty, the next size is tried, wrapping around: half, then
			// full, eighth, quarter. Each added clip advances i by 1, 2, 4 or 8.
			for (int tries = 0; tries < 4 && !added; tries++) {
				switch ((lenb + tries) % 4) {
				case 0 :
					int length = huitieme[id].Count;
					if (length == 0)
						break;
					clips.Add(huitieme[id][Utils.GetRange(chanName+lid+"loope"+abcid, 0, length)]);
					i++;
					added = true;
					break;
				case 1 :
					length = quarter[id].Count;
					if (length == 0)
						break;
					clips.Add(quarter[id][Utils.GetRange(chanName+lid+"loopq"+abcid, 0, length)]);
					i+=2;
					added = true;
					break;
				case 2 :
					length = half[id].Count;
					if (length == 0)
						break;
					clips.Add(half[id][Utils.GetRange(chanName+lid+"looph"+abcid, 0, length)]);
					i+=4;
					added = true;
					break;
				case 3 :
					length = full[id].Count;
					if (length == 0)
						break;
					i+=8;
					clips.Add(full[id][Utils.GetRange(chanName+lid+"loopf"+abcid, 0, length)]);
					added = true;
					break;
				}
			}
			// If every bucket for this channel is empty, the bar stops and whatever was gathered
			// is played.
			if (!added)
				break;
		}
		PlaySequence(chan, clips, true, nextevent);
	}
	
	void PlaySequence(AudioSource source, List<AudioClip> clips, bool force, double nextevent) {
		if (!(source.isPlaying) || force) {
			StartCoroutine(DoPlaySequence(source, clips, nextevent));
		}
	}
	
	IEnumerator DoPlaySequence(AudioSource source, List<AudioClip> clips, double nextevent) {
		for (int i = 0; i < clips.Count; i++) {
			// Each clip is scheduled at nextevent; the coroutine then waits until 20 ms before
			// that clip ends. With four clips and cst 0.06, each clip's end is pulled 0.015 s
			// earlier.
			source.Stop();
			source.clip = clips[i];
			source.PlayScheduled(nextevent);
			yield return 0;
			
			nextevent += source.clip.length - cst/clips.Count;
			double length = nextevent - 0.02;
			while (AudioSettings.dspTime < length) {
				yield return 0;
			}
		}
	}
	
	void PlayMain(AudioSource source, AudioClip clip, bool force, double start) {
		if ((!source.isPlaying) || force) {
			source.clip = clip;
			source.Stop();
			source.PlayScheduled(start);
		}
	}

	void Play(AudioSource source, AudioClip clip, bool force, float delay = 0) {
		if ((!source.isPlaying) || force) {
			source.clip = clip;
			source.Stop();
			source.PlayDelayed(delay);
		}
	}


	/// <summary>
	/// Blends to the third snapshot alone over 1 s without touching weights, and pauses the cycling
	/// in ChangeWeights.
	/// </summary>
	void MenuOn() {
		isPaused = true;
		float[] menu = new float[]{0, 0, 1, 0, 0};
		MasterMix.TransitionToSnapshots(Snapshots, menu, 1);
	}

	void MenuOff() {
		isPaused = false;
		MasterMix.TransitionToSnapshots(Snapshots, weights, 1);
	}

	void Overture() {

	}

	/// <summary>
	/// Fades in to weights over 10 s, then cycles snapshot 3, 1 and 4 with a 20 s blend and a 40 s
	/// hold. A pause is only noticed at the start of a step, and it is polled once a second.
	/// </summary>
	IEnumerator ChangeWeights() {
		MasterMix.TransitionToSnapshots(Snapshots, weights, 10);
		yield return new WaitForSeconds(10 );
		int i = 0;
		while (true) {
			while (isPaused) {
				yield return new WaitForSeconds(1);
			}
			switch (i) {
			case 1 :
				weights = new float[]{0, 1, 0, 0, 0};
				break;
			case 0 :
				weights = new float[]{0, 0, 0, 1, 0};
				break;
			case 2 :
				weights = new float[]{0, 0, 0, 0, 1};
				break;
			}
			MasterMix.TransitionToSnapshots(Snapshots, weights, 20);
			i ++;
			if (i > 2)
				i = 0;
			yield return new WaitForSeconds(40 );
		}
	}
}
