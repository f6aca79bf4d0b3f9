// Stand-in for Unity's UI components (UnityEngine.UI; Unity is not available here): they only hold what the game sets and reads.
using System;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }

    public class Slider : MonoBehaviour
    {
        float m_Value;
        // Unity clamps the value to the slider's range, 0..1 unless changed.
        public float value { get => m_Value; set => m_Value = Math.Clamp(value, 0f, 1f); }
    }

    public class ScrollRect : MonoBehaviour
    {
        public bool inertia = true;
    }

    public abstract class LayoutGroup : MonoBehaviour
    {
        public RectOffset padding = new RectOffset();
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
    }

    /// <summary>The scene's buttons: a tap runs onClick, as the inspector wired it.</summary>
    public class Button : MonoBehaviour
    {
        public UnityEngine.Events.UnityEvent onClick = new UnityEngine.Events.UnityEvent();
    }

    public class Shadow : MonoBehaviour
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
    }

    public class Outline : Shadow { }
}

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left, right;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }
}
