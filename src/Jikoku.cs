/*
 * Shows the local time as zero-padded hours and minutes, and rewrites the text only when the
 * minute or hour changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class Jikoku : MonoBehaviour {
	public Text text;
	int lastMinute;
	int lastHour;
	
	// Update is called once per frame
	void Update () {
		if (DateTime.Now.Minute != lastMinute || lastHour != DateTime.Now.Hour) {
			text.text = DateTime.Now.Hour.ToString ("D2") + " : " + DateTime.Now.Minute.ToString ("D2");
			lastMinute = DateTime.Now.Minute;
			lastHour = DateTime.Now.Hour;
		}
	}
}
