// Stand-in for Unity's UnityEngine.Canvas (not Unity's code): a Behaviour that keeps its scale factor; nothing is drawn.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        [SerializeField]
        private float m_ScaleFactor = 1f;

        public float scaleFactor
        {
            get { return m_ScaleFactor; }
            set { m_ScaleFactor = value; }
        }
    }
}
