// Stand-in for Unity's UnityEngine.Canvas and CanvasGroup: a canvas lays out and draws nothing;
// a canvas group keeps its blocksRaycasts flag.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        bool m_BlocksRaycasts = true;

        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
    }
}
