/*
 * Extension that destroys every child of a transform; Destroy takes effect at the end of the
 * frame.
 */
using UnityEngine;

public static class TransformExtension
{
    public static void DestroyChildren(this Transform trans)
    {
        foreach (Transform child in trans)
        {
            Object.Destroy(child.gameObject);
        }
    }
}
