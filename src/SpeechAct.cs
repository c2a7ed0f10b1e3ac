/*
 * Scene singleton that holds the UI texts, read from system/speech, "key=text" lines; a key
 * that comes again gives its next index. SetSpecialFont puts the texts' font on a TextMesh.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpeechAct : MonoBehaviour {
	public static SpeechAct diff;

	public Font font;

	Dictionary<string, List<string>> texts = new Dictionary<string, List<string>>();

	void Awake() {
		diff = this;
		TextAsset asset = (TextAsset)Resources.Load("system/speech", typeof(TextAsset));
		foreach(string line in asset.text.Split('\n')) {
			int sep = line.IndexOf('=');
			if(sep < 1) continue;
			string key = line.Substring(0, sep);
			if(!texts.ContainsKey(key)) texts[key] = new List<string>();
			texts[key].Add(line.Substring(sep+1).TrimEnd('\r').Replace("\\n", "\n"));
		}
	}

	public string GetUIText(string key, int index) {
		List<string> list;
		if(!texts.TryGetValue(key, out list) || index >= list.Count) return string.Empty;
		return list[index];
	}

	public void SetSpecialFont(TextMesh text) {
		text.font = font;
	}
}
