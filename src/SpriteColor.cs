/*
 * Serializable pairing of a color string with a Sprite.
 */
using UnityEngine;

[System.Serializable]
public class SpriteColor
{
    public string color;
    public Sprite sprite;
}
