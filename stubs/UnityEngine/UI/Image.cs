// Stand-in for UnityEngine.UI.Image: keeps sprite, colour and fill amount; nothing is drawn.
namespace UnityEngine.UI {
    public class Image : MaskableGraphic {
        public Sprite sprite;
        private float fill = 1f;
        /// 0..1, clamped as in Unity.
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }
}
