/*
 * Shows the hint object only while its PlayerPrefs key is absent, then stores the key so later
 * calls do nothing.
 */
using UnityEngine;
[System.Serializable()]
public class ColorAliveMsg : MonoBehaviour
{
	public GameObject msg;

	private string key = "CalorAliveMsg";

	public void ShowMsg(){
		if(!PlayerPrefs.HasKey(key)){
			msg.SetActive(true);
			PlayerPrefs.SetInt(key,0);
		}
	}
}
