/*
 * Lists the available flag types, each with a name, mesh, material and icon.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class FlagType
{
    public string name;
    public Mesh mesh;
    public Material material;
    public Sprite icon;
}
public class FlagsManager : MonoBehaviour
{
    public List<FlagType> allFlags = new List<FlagType>();
}
