/*
 * Sets the body text, the header text and the header color of a message view's Text components.
 */
using UnityEngine;
using UnityEngine.UI;

class SMSView : MonoBehaviour {

	public Text text;
	public Text headerText;

    public void SetText(string s) {
		text.text = s;
	}

	public void SetHeaderText(string s) {
		headerText.text = s;
	}

	public void SetHeaderTextColor(Color c) {
		headerText.color = c;
	}
}
