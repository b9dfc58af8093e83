// Stand-in for the Unity engine, continued: the UI, event and event-system members that src/ calls.

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public bool raycastTarget = true;
        public Color color = Color.white;
        public Material material;
        public Sprite sprite;
        public readonly CanvasRenderer canvasRenderer = new();
        public RectTransform rectTransform => (RectTransform)transform;

        /// <summary>
        /// With no sprite this throws, whereas Unity's SetNativeSize does nothing.
        /// </summary>
        public void SetNativeSize() => rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        // At once: nobody watches the fade here.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => canvasRenderer.m_Alpha = alpha;
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent { Action m_Calls; public void AddListener(Action call) => m_Calls += call; public void Invoke() => m_Calls?.Invoke(); }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
}
