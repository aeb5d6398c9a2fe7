// Stand-in for Unity's UI library (namespace UnityEngine.UI): a plain stand-in so the project's code runs
// without the real engine. Graphics keep what the scripts set; nothing is drawn.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;

        /// <summary>Fades at once: the colour's alpha takes the target value.</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { color.a = alpha; }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable { }

    public class InputField : Selectable
    {
        public Text textComponent;
        string textV = "";

        public string text
        {
            get { return textV; }
            set
            {
                textV = value ?? "";
                if (textComponent != null) textComponent.text = textV;
            }
        }
    }
}
