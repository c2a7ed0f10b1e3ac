/*
 * A settings toggle. Tapping while closed, or while on a subpage, shows the settings buttons,
 * hides the share button, sets isOptionOnly and disables this collider; tapping from settings
 * reverses all of this. OpenPage swaps to the rules or credits page.
 */
using UnityEngine;

public class OptionBut : TapAct {
	public GameObject settingTitle, ratingBut, rulesBut, creditsBut, sfxBut, musicBut;
	public GameObject creditPage, rulesPage;
	public Pages curPage = Pages.none;

	public override void tapLate(Vector3 pos) {
		// Credits and rules share this case, so a tap from a subpage returns to the settings view.
		switch (curPage) {
		case  Pages.credits :
		case Pages.rules :
		case Pages.none :
			if (ShareBut.diff)
				ShareBut.diff.Hide();
			curPage = Pages.settings;
			TouchAct.diff.isOptionOnly = true;
			GetComponent<BoxCollider2D>().enabled = false;
			creditPage.SetActive(false);
			rulesPage.SetActive(false);
			settingTitle.SetActive(true);
			ratingBut.SetActive(true);
			rulesBut.SetActive(true);
			creditsBut.SetActive(true);
			sfxBut.SetActive(true);
			musicBut.SetActive(true);
			TriggerOpen(transform);
			settingTitle.GetComponent<TextMesh>().text = SpeechAct.diff.GetUIText("settings", 0);
			break;
		case Pages.settings :
			if (ShareBut.diff)
				ShareBut.diff.Show();
			curPage = Pages.none;
			TouchAct.diff.isOptionOnly = false;
			GetComponent<BoxCollider2D>().enabled = true;
			creditPage.SetActive(false);
			rulesPage.SetActive(false);
			settingTitle.SetActive(false);
			ratingBut.SetActive(false);
			rulesBut.SetActive(false);
			creditsBut.SetActive(false);
			sfxBut.SetActive(false);
			musicBut.SetActive(false);
			break;
		}
	}

	/// <summary>
	/// Closes this object's AutoText children and opens those of the chosen page. The title comes
	/// from the page's enum name; any other page only hides the buttons.
	/// </summary>
	public void OpenPage(Pages page) {
		switch (page) {
		case Pages.rules :
			TriggerClose(transform);
			creditPage.SetActive(false);
			rulesPage.SetActive(true);
			TriggerOpen(rulesPage.transform);
			break;
		case Pages.credits :
			TriggerClose(transform);
			creditPage.SetActive(true);
			rulesPage.SetActive(false);
			TriggerOpen(creditPage.transform);
			break;
		}
		curPage = page;
		ratingBut.SetActive(false);
		rulesBut.SetActive(false);
		creditsBut.SetActive(false);
		sfxBut.SetActive(false);
		musicBut.SetActive(false);
		settingTitle.GetComponent<TextMesh>().text = SpeechAct.diff.GetUIText(curPage.ToString(), 0);
	}

	/// <summary>
	/// Only direct children are visited.
	/// </summary>
	void TriggerOpen(Transform par) {
		foreach (Transform child in par) {
			AutoText text = child.GetComponent<AutoText>();
			if (text)
				text.MenuOn();
		}
	}

	void TriggerClose(Transform par) {
		foreach (Transform child in par) {
			AutoText text = child.GetComponent<AutoText>();
			if (text)
				text.MenuOff();
		}
	}
}
