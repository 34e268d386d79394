// Stand-in for Unity's UnityEngine.Input: taps and key presses given by the host, one frame at a time.
// A tap is a touch that begins in the first frame after it is given (GetMouseButtonDown(0) true too)
// and ends in the next frame; queued taps follow one another. A pressed key is down for one frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly Queue<Vector2> pendingTaps = new Queue<Vector2>();
        static readonly List<KeyCode> pendingKeys = new List<KeyCode>();
        static readonly List<KeyCode> keysDown = new List<KeyCode>();
        static Touch current;
        static bool touching;
        static bool mouseDown;

        public static int touchCount { get { return touching ? 1 : 0; } }

        public static Vector3 mousePosition { get; private set; }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touchCount) throw new ArgumentException("Index out of bounds.");
            return current;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && mouseDown;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        /// <summary>Host-facing: a tap at this screen point.</summary>
        public static void Tap(Vector2 screenPosition)
        {
            pendingTaps.Enqueue(screenPosition);
        }

        /// <summary>Host-facing: a key pressed and released.</summary>
        public static void PressKey(KeyCode key)
        {
            pendingKeys.Add(key);
        }

        // Called by the engine at the start of every frame.
        internal static void BeginFrame()
        {
            keysDown.Clear();
            keysDown.AddRange(pendingKeys);
            pendingKeys.Clear();

            mouseDown = false;
            if (touching && current.phase == TouchPhase.Began)
            {
                current = new Touch { position = current.position, phase = TouchPhase.Ended };
            }
            else if (pendingTaps.Count > 0)
            {
                Vector2 p = pendingTaps.Dequeue();
                current = new Touch { position = p, phase = TouchPhase.Began };
                touching = true;
                mouseDown = true;
                mousePosition = new Vector3(p.x, p.y, 0f);
            }
            else
            {
                touching = false;
            }

            Animator.BeginFrame();
        }
    }
}
