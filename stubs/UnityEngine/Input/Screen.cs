// Stand-in for Unity's UnityEngine.Screen: a fixed 1920 x 1080 screen with no insets.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
        public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
    }
}
