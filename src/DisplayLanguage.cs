/*
 * Binds one language option to a toggle in the shared group, turns it on when its code matches the
 * current locale, and loads its flag from Flags/ plus the code.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DisplayLanguage : MonoBehaviour
{

	public Text txtLangName;
	public Toggle tgl;
	public Image imgFlag;

	public void DisplayLanguageData (string name, ToggleGroup tglGroup) {
		this.txtLangName.text = Utils.GetLanguageName (name);
		tgl.group = tglGroup;
		if (name == Utils.GetLocaleCode()) {
			tgl.isOn = true;
		} else {
			tgl.isOn = false;
		}
		tgl.name = name;
		this.imgFlag.sprite = Resources.Load<Sprite> ("Flags/" + name);
	}
}
