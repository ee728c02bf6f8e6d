// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.Events): graphics keep their
// values; a button takes a press from the host only while it is active and enabled.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { calls.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in calls) call();
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class VertexHelper
    {
        readonly List<Vector3> vertices = new List<Vector3>();

        public int currentVertCount => vertices.Count;

        public void AddVert(Vector3 position) { vertices.Add(position); }
        public void Clear() { vertices.Clear(); }
    }

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public readonly VertexHelper mesh = new VertexHelper();

        /// <summary>Fills the mesh anew, as the canvas does before drawing.</summary>
        public void Rebuild()
        {
            OnPopulateMesh(mesh);
        }

        // A quad over the graphic's rect.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            Vector2 size = transform is RectTransform rect ? rect.sizeDelta : new Vector2(0, 0);
            vh.AddVert(new Vector3(0, 0, 0));
            vh.AddVert(new Vector3(0, size.y, 0));
            vh.AddVert(new Vector3(size.x, size.y, 0));
            vh.AddVert(new Vector3(size.x, 0, 0));
        }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();

        /// <summary>A press from the host; false when the button is inactive or disabled.</summary>
        public bool Press()
        {
            if (!enabled || !gameObject.activeInHierarchy) return false;
            onClick.Invoke();
            return true;
        }
    }

    public class Slider : MonoBehaviour
    {
        public float value;
        public float maxValue;
        public RectTransform fillRect;
    }
}
