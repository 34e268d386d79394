// Stand-in for Unity's UnityEngine.UI.Dropdown: keeps the options and the chosen index.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    /// <summary>
    /// Keeps the options and a chosen index clamped into them; unlike Unity's Dropdown, setting the
    /// value raises no onValueChanged event and redraws nothing.
    /// </summary>
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            string m_Text;
            Sprite m_Image;

            public OptionData() { }
            public OptionData(string text) { m_Text = text; }

            public string text { get { return m_Text; } set { m_Text = value; } }
            public Sprite image { get { return m_Image; } set { m_Image = value; } }
        }

        List<OptionData> m_Options = new List<OptionData>();
        int m_Value;

        public List<OptionData> options { get { return m_Options; } }

        // As in Unity, the index is kept within the options.
        public int value
        {
            get { return m_Value; }
            set { m_Value = m_Options.Count == 0 ? 0 : Mathf.Clamp(value, 0, m_Options.Count - 1); }
        }

        public void AddOptions(List<OptionData> options) { m_Options.AddRange(options); }

        public void AddOptions(List<string> options)
        {
            foreach (string option in options) m_Options.Add(new OptionData(option));
        }
    }
}
