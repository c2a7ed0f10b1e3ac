/*
 * Fills the rule text at start. A mode of 0 or above shows that mode's title, tinted with textcol,
 * and its rules; otherwise, the object name selects between two tutorial texts.
 */
using UnityEngine;

public class RuleAct : MonoBehaviour {
	public int mode = -1;
	public Color textcol;
	public TextMesh titre;
	public TextMesh texte;

	void Start() {
		SpeechAct.diff.SetSpecialFont(texte);
		if (mode > -1) {
			string titrep = SpeechAct.diff.GetUIText("modes", mode);
			titre.text = titrep;
			texte.text = SpeechAct.diff.GetUIText("modesRules", mode);
			titre.color = textcol;
		} else if (name == "mainrule") {
			texte.text = SpeechAct.diff.GetUIText("tuto1", 0);
		} else {
			texte.text = SpeechAct.diff.GetUIText("tuto2", 0);
		}
	}
}
