/*
 * Runs a friend-invite flow against a web backend, keyed by six-digit codes stored in
 * AdvancedPrefs. OpenInviteCanvas creates and uploads the player's own code on first open.
 * CompleteFriendInvite checks a friend's code with the backend and, if it exists, marks it
 * completed there. On Start, GetInvite asks whether the player's own code has been used. A reply
 * of "1" spawns photonicSpawn and hides the invite button, and PhotonicSpawned keeps the spawn
 * showing on later launches until InvitationCompleted is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using VelvilorEngine.Prefs;
using VelvilorEngine.Random;

public class InvitesManager : MonoBehaviour 
{
	public GameObject inviteCanvas;
	public GameObject inviteButton;
	public InputField codeField;
	public GameObject photonicSpawn;

	void Start () 
	{
		if(AdvancedPrefs.GetBool("IWasInvited"))
		{
			inviteCanvas.transform.Find("InvitedButton").gameObject.SetActive(false);
			// Centers the close button horizontally and keeps its y, because the invited button
			// beside it is hidden.
			inviteCanvas.transform.Find("CloseButton").GetComponent<RectTransform>().anchoredPosition = new Vector2(0,inviteCanvas.transform.Find("CloseButton").GetComponent<RectTransform>().anchoredPosition.y);
		}

		//Check if I already spawned Photonic
		if(AdvancedPrefs.GetBool("PhotonicSpawned") && !AdvancedPrefs.GetBool("InvitationCompleted"))
		{
			photonicSpawn.SetActive(true);
		}

		//Check if I will spawn Photonic
		if(!AdvancedPrefs.GetBool("PhotonicSpawned") && !AdvancedPrefs.GetBool("InvitationCompleted"))
		{
			// The backend is polled only while neither PhotonicSpawned nor InvitationCompleted is
			// set.
			StartCoroutine(GetInvite(AdvancedPrefs.GetString("InvitationCode")));
		}

		if(AdvancedPrefs.GetBool("PhotonicSpawned"))
		{
			inviteButton.SetActive(false);
		}
	}

	public void OpenInviteCanvas()
	{
		if(AdvancedPrefs.HasString("InvitationCode"))
		{
			string code = AdvancedPrefs.GetString("InvitationCode");
			inviteCanvas.transform.Find("Code").GetComponent<Text>().text = code;
		}
		else
		{
			string code = "";
			// Builds the code by concatenating six random digits as strings, so leading zeros are
			// kept, as in "042917". It is saved before uploading, so a failed upload is only
			// logged and is not retried on later opens.
			for(int i = 0; i < 6; i++)
			{
				code += SimpleRandom.Random(0,9).ToString();
			}
			AdvancedPrefs.SetString("InvitationCode", code);
			inviteCanvas.transform.Find("Code").GetComponent<Text>().text = code;

			//Add to database
			StartCoroutine(AddCodeToDatabase(code));
		}
	}

	IEnumerator AddCodeToDatabase(string code)
	{
		WWWForm form = new WWWForm();
		form.AddField("user", code);

		using (UnityWebRequest www = UnityWebRequest.Post("http://game-backend.example/AddInvite.php", form))
		{
			yield return www.SendWebRequest();
			if (www.isNetworkError || www.isHttpError)
			{
				Debug.Log(www.error);
			}
		}
	}

	public void CompleteFriendInvite()
	{
		// An empty field or the player's own code is rejected with a floating message before any
		// request is sent.
		if(codeField.text != "")
		{
			if(codeField.text != AdvancedPrefs.GetString("InvitationCode"))
			{
				StartCoroutine(IsThereInvite(codeField.text));
			}
			else
			{
				FindObjectOfType<FloatingText>().Create("Cannot validate your own code");
			}
		}
		else
		{
			FindObjectOfType<FloatingText>().Create("Enter your friend's code");
		}
	}

	IEnumerator IsThereInvite(string code)
	{
		WWWForm form = new WWWForm();
		form.AddField("user", code);

		using (UnityWebRequest www = UnityWebRequest.Post("http://game-backend.example/IsThereInvite.php", form))
		{
			yield return www.SendWebRequest();
			// Only a reply of exactly "1" counts as found. Any other reply, including the empty
			// text of a failed request, shows "Code not found".
			if(www.downloadHandler.text == "1")
			{
				FindObjectOfType<FloatingText>().Create("Code validated");
				codeField.transform.parent.parent.gameObject.GetComponent<CanvasAnimator>().Close();

				//Disable my invitation button
				inviteCanvas.transform.Find("Animator").Find("InvitedButton").gameObject.SetActive(false);
						
				//Move close button in the middle
				inviteCanvas.transform.Find("Animator").Find("CloseButton").GetComponent<RectTransform>().anchoredPosition = new Vector2(0,inviteCanvas.transform.Find("Animator").Find("CloseButton").GetComponent<RectTransform>().anchoredPosition.y);

				AdvancedPrefs.SetBool("IWasInvited", true);

				StartCoroutine(CompleteInvite(code));
			}
			else
			{
				FindObjectOfType<FloatingText>().Create("Code not found");
			}
		}
	}

	IEnumerator CompleteInvite(string code)
	{
		WWWForm form = new WWWForm();
		form.AddField("user", code);

		using (UnityWebRequest www = UnityWebRequest.Post("http://game-backend.example/CompleteInvite.php", form))
		{
			yield return www.SendWebRequest();
			if (www.isNetworkError || www.isHttpError)
			{
				Debug.Log(www.error);
			}
		}
	}

	IEnumerator GetInvite(string code)
	{
		WWWForm form = new WWWForm();
		form.AddField("user", code);

		using (UnityWebRequest www = UnityWebRequest.Post("http://game-backend.example/GetInvite.php", form))
		{
			yield return www.SendWebRequest();
			// Any reply other than "1" leaves everything unchanged, and Start asks again on the
			// next launch.
			if(www.downloadHandler.text == "1")
			{
				//Spawn Photonic
				photonicSpawn.SetActive(true);

				//Disable the button
				inviteButton.SetActive(false);

				AdvancedPrefs.SetBool("PhotonicSpawned", true);
			}
		}
	}
}
