/*
 * Binds one FAQ entry to a row and, on tap, opens the support sub-screen with that entry's name
 * and description. Entries with show_button use sub-screen 0 and the rest use 1. Entry id 1 sends
 * through ContactSend and every other id through ReportSend.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayFAQQuestion : MonoBehaviour
{
	private GetContactFAQ.Item item;
	public Text txtDescription;

	private int index;
	private string method;

	public void DisplayFAQData(GetContactFAQ.Item item) {
		this.item = item;
		txtDescription.text = this.item.name;
		index = this.item.show_button ? 0 : 1;
		method = item.id == 1 ? "ContactSend" : "ReportSend";
		txtDescription.GetComponent<CustomizeUI> ().UpdateColors ();
	}

	public void SupportSubScreenClickEvent() {
		SupportSubScreen.instance.EnableSubScreen (index, item.name, item.description, method);
		SupportSubScreen.instance.OpenSubSupportScreen ();
	}
}
