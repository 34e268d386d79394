// Stand-in for Unity's UnityEngine.UI.InputField: keeps the typed text (the host sets it).
namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        string m_Text = "";

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }
}
