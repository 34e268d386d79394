// Stand-in for Unity's UnityEngine.Camera: a camera that looks straight down; screen point (x, y) is the
// world column at (x, z = y), whatever the camera's own position. It draws nothing.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // Rays from the screen start this far above the camera, so that everything below is in front of them.
        internal const float RayStartHeight = 1000f;

        float m_OrthographicSize = 5f;

        /// <summary>The enabled live camera tagged "MainCamera", or null.</summary>
        public static Camera main
        {
            get { return Engine.Live<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
        }

        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        /// <summary>A ray straight down through world (x, z) = (position.x, position.y) of the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(new Vector3(position.x, transform.position.y + RayStartHeight, position.y), Vector3.down);
        }
    }
}
