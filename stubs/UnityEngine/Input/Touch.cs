// Stand-in for Unity's UnityEngine.Touch and TouchPhase: one finger's position and phase.
namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Ended }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }
}
