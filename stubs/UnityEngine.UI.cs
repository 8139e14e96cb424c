// Stand-in for Unity's UI components (UnityEngine.UI): only the fields the scripts read and write.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }
}
