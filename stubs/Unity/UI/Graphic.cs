// Stand-in for Unity's UnityEngine.UI graphics: Graphic, Text, Image and Mask keep what the game
// sets (colour, text, sprite, fill); nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public enum CanvasUpdate { Prelayout, Layout, PostLayout, PreRender, LatePreRender }

    public abstract class Graphic : UIBehaviour
    {
        [field: SerializeField] public Color color { get; set; } = Color.white;

        public RectTransform rectTransform => (RectTransform)transform;

        /// <summary>Fades what the renderer draws, not color: nothing to keep here.</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }

        public virtual void Rebuild(CanvasUpdate update) { }
    }

    public class Text : Graphic
    {
        [SerializeField] string _text = "";

        public string text { get => _text; set => _text = value ?? ""; }
    }

    public class Image : Graphic
    {
        [SerializeField] float _fillAmount = 1f;

        [field: SerializeField] public Sprite sprite { get; set; }

        public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }

        /// <summary>Sizes the rect to the sprite's pixel size.</summary>
        public void SetNativeSize()
        {
            if (sprite != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class Mask : UIBehaviour { }
}
