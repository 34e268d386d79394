// Stand-in for Unity's UnityEngine.Rect: a 2D rectangle; keeps only its width, the one part read.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Rect
    {
        public float width;

        public Rect(float x, float y, float width, float height)
        {
            this.width = width;
        }
    }
}
