// Stand-in for Unity's UnityEngine.GeometryUtility: the view planes of the straight-down camera.
namespace UnityEngine
{
    public static class GeometryUtility
    {
        /// <summary>
        /// Unity's six planes (left, right, bottom, top, near, far), normals pointing inwards, around the
        /// world region that the screen shows (x from 0 to pixelWidth, z from 0 to pixelHeight, looking down).
        /// </summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            float top = camera.transform.position.y + Camera.RayStartHeight;
            return new Plane[]
            {
                new Plane(Vector3.right, Vector3.zero),
                new Plane(Vector3.left, new Vector3(camera.pixelWidth, 0f, 0f)),
                new Plane(Vector3.forward, Vector3.zero),
                new Plane(Vector3.back, new Vector3(0f, 0f, camera.pixelHeight)),
                new Plane(Vector3.down, new Vector3(0f, top, 0f)),
                new Plane(Vector3.up, new Vector3(0f, top - 2f * Camera.RayStartHeight, 0f)),
            };
        }
    }
}
