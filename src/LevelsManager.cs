/*
 * Holds serializable level and unlock data set in the inspector. LevelsManager.Start marks the
 * unlocks of every level up to the saved level. Ordinary unlocks open automatically, while special
 * unlocks open only when the pref named after the unlock holds "true".
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Unlock
{
	public string name;
	public Sprite icon;
	public bool unlocked;
	public bool specialUnlock;
}

[System.Serializable]
public class Level
{
	public int level;
	public int cost;
	public List<Unlock> whatToUnlock;
}

public class LevelsManager : MonoBehaviour 
{
	public List<Level> allLevels;

	public int level = 1;

	void Start()
	{
		// A missing Level pref reads as 0 and becomes level 1. While FirstTime is still 0, a saved
		// level of 2 also drops back to 1.
		level = PlayerPrefs.GetInt("Level");
		if(level == 0)
		{
			level = 1;
		}

		//Starting section enabled => new game (new level = old level - 1)
		if(PlayerPrefs.GetInt("FirstTime") == 0 && level == 2)
		{
			level = 1;
		}

		foreach(Level l in allLevels)
		{
			if(l.level <= level)
			{
				foreach(Unlock u in l.whatToUnlock)
				{
					if(!u.specialUnlock)
					{
						u.unlocked = true;
					}
					else
					{
						if(PlayerPrefs.GetString(u.name) == "true")
						{
							u.unlocked = true;
						}
						else
						{
							u.unlocked = false;
						}
					}
				}
			}
		}
	}
}
