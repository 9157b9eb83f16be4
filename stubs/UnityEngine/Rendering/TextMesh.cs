// Stand-in for the Unity engine (UnityEngine.TextMesh, UnityEngine.GUIText): text components keep their text and
// colour; nothing is drawn.
namespace UnityEngine
{
    public sealed class TextMesh : Component
    {
        private string m_Text = string.Empty;
        private Color m_Color = Color.white;

        public string text { get { return m_Text; } set { m_Text = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public sealed class GUIText : Behaviour
    {
        private string m_Text = string.Empty;

        public string text { get { return m_Text; } set { m_Text = value; } }
    }
}
