// Stand-in of Unity's UI (UnityEngine.UI), written from the game's calls. Not Unity's code.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>(); } }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }

        internal override void OnAttached()
        {
            if (GetComponent<CanvasRenderer>() == null) gameObject.AddComponent<CanvasRenderer>();
        }

        /// <summary>Tweens the renderer's alpha to alpha over duration; works on inactive objects too.</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            var r = canvasRenderer;
            Engine.tweens[r] = new Engine.Tween { from = r.alpha, to = alpha, duration = duration, ignoreTimeScale = ignoreTimeScale };
            if (duration <= 0) { r.alpha = alpha; Engine.tweens.Remove(r); }
        }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public float lineSpacing = 1f;
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class RawImage : MaskableGraphic { }

    public class LayoutElement : Behaviour { }
}
