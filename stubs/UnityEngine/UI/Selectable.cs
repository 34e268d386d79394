// Stand-in for Unity's UnityEngine.UI.Selectable: the interactable flag of buttons, fields,
// dropdowns and sliders, and the Animator that animates their transitions.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Animator animator { get { return GetComponent<Animator>(); } }
    }
}
