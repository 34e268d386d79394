/*
 * Static shortcut that passes text to the FloatingText component found in the scene.
 */
using UnityEngine;

public static class FloatingMessage
{
    public static void Create(string text)
    {
        Object.FindObjectOfType<FloatingText>().Create(text);
    }
}
