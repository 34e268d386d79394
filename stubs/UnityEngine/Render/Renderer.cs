// Stand-in for Unity's UnityEngine.Renderer and MeshRenderer: keep enabled and the material; draw nothing.
// Reading `material` gives this renderer's own copy of the shared material, named "<name> (Instance)"
// and made once, as in Unity; from then on it is also the renderer's sharedMaterial.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool isEnabled = true;
        Material shared;
        [NonSerialized] Material instance;   // the copy this renderer made; a clone makes its own

        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }

        public Material sharedMaterial
        {
            get { return shared; }
            set { shared = value; }
        }

        public Material material
        {
            get
            {
                if (instance == null || !ReferenceEquals(instance, shared))
                {
                    if (shared == null) return null;
                    instance = new Material(shared) { name = shared.name + " (Instance)" };
                    shared = instance;
                }
                return instance;
            }
            set { shared = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }
}
