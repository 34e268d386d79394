/*
 * Serializable data records: DragonsUnion holds string fields and a list of Person members, each
 * Person holding a level, a trophy count and a name.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DragonsUnion
{
    public string name = "";
    public string id = "";
    public string bio = "";
    public string icon = "";
    public string color = "";
    public string location = "";
    public string owner = "";
    public string device = "";
    public string password = "";
    public List<Person> members = new List<Person>();
}

[System.Serializable]
public class Person
{
    public int level = 0;
    public int trophies = 0;
    public string name = "";
}
