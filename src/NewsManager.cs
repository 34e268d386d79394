/*
 * Downloads a news feed, builds one entry under newsContent for each item, and flags unseen news.
 * Start fetches passively and lights newNewsIcon when the text differs from the LastNews pref.
 * Opening the canvas after a connection check fetches again and stores that text as seen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NewsManager : MonoBehaviour 
{
	public GameObject newsCanvas;
	public GameObject matchCanvas;
	public GameObject newNewsIcon;
	public GameObject noConnectionCanvas;
	public Transform newsContent;
	public GameObject newsPrefab;

	void Start()
	{
		StartCoroutine(GetNews(true));
	}

	public void CanOpenCanvas()
	{
		StartCoroutine(All.dragonsUnionManager.InternetConnection((bool success) => 
		{
			if(success)
			{
				newsCanvas.SetActive(true);
				newNewsIcon.SetActive(false);
				StartCoroutine(GetNews(false));
			}
			else
			{
				All.dragonsUnionManager.OpenNoConnectionCanvas();
			}
		}));
	}

	public void CanOpenBattleCanvas()
	{
		StartCoroutine(All.dragonsUnionManager.InternetConnection((bool success) => 
		{
			if(success) 
			{
				matchCanvas.SetActive(true);
			}
			else
			{
				All.dragonsUnionManager.OpenNoConnectionCanvas();
			}
		}));
	}

	IEnumerator GetNews(bool passive)
	{
		WWW data = new WWW("http://game-backend.example/GetNews.php");
		yield return data;

		// Entries are rebuilt even when the request failed, so SpawnNews gets whatever text came
		// back.
		SpawnNews(data.text);

		if(!passive)
		{
			PlayerPrefs.SetString("LastNews", data.text);
		}
		else
		{
			if(data.error == null && data.text != PlayerPrefs.GetString("LastNews"))
			{
				newNewsIcon.SetActive(true);
			}
		}
	}

	void SpawnNews(string news)
	{
		// Old entries are destroyed first so a refetch does not duplicate them.
		foreach(Transform child in newsContent)
		{
			Destroy(child.gameObject);
		}

		// Items are separated by "|", and each item holds an image URL, a text and a date
		// separated by "&". For example, "a.png&Hello&Today" gives image a.png, text Hello and
		// date Today, and an item with fewer than three parts has no text or date to fill.
		string[] newsSplit = news.Split(new string[] { "|" }, System.StringSplitOptions.RemoveEmptyEntries);

		foreach(string s in newsSplit)
		{
			string[] single = s.Split(new string[] { "&" }, System.StringSplitOptions.RemoveEmptyEntries);

			GameObject spawnedNews = Instantiate(newsPrefab, newsContent);
			spawnedNews.transform.Find("Text").GetComponent<Text>().text = single[1];
			spawnedNews.transform.Find("Date").GetComponent<Text>().text = single[2];

			StartCoroutine(SetImage(spawnedNews, single[0]));
		}
	}

	IEnumerator SetImage(GameObject spawnedNews, string url)
	{
		WWW www = new WWW(url);
		yield return www;
		// The sprite covers the whole downloaded texture with its pivot at the bottom-left. The
		// color is set to white so the sprite shows untinted.
		spawnedNews.transform.Find("Image").GetComponent<Image>().sprite = Sprite.Create(www.texture, new Rect(0,0,www.texture.width, www.texture.height), new Vector2(0,0));
		spawnedNews.transform.Find("Image").GetComponent<Image>().color = Color.white;
	}

	public void OpenURL(string url)
	{
		Application.OpenURL(url);
	}
}
