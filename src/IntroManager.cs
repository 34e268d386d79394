/*
 * Plays a two-second intro whenever the FirstTime pref is nonzero by hiding the HUD and message
 * canvases. EndIntro then restores them, deactivates every child of intro except its "Canvas"
 * child, and triggers a dissolve on that canvas's first child with raycasts turned off so it no
 * longer blocks input.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IntroManager : MonoBehaviour 
{
	public GameObject HUDCanvas;
	public GameObject messaggesCanvas;
	public GameObject intro;

	void Start () 
	{
		if(PlayerPrefs.GetInt("FirstTime") != 0)
		{
			HUDCanvas.SetActive(false);
			messaggesCanvas.SetActive(false);
			intro.SetActive(true);

			StartCoroutine(EndIntro());
		}
	}

	IEnumerator EndIntro()
	{
		yield return new WaitForSeconds(2);

		HUDCanvas.SetActive(true);
		messaggesCanvas.SetActive(true);
		
		foreach(Transform child in intro.transform)
		{
			child.gameObject.SetActive(false);
		}

		intro.transform.Find("Canvas").gameObject.SetActive(true);
		intro.transform.Find("Canvas").GetChild(0).GetComponent<Animator>().SetTrigger("dissolve");
		intro.transform.Find("Canvas").GetChild(0).GetComponent<UnityEngine.UI.Image>().raycastTarget = false;
	}
}
