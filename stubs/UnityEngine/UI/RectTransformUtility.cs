// Stand-in for Unity's UnityEngine.RectTransformUtility (not Unity's code): a screen point inside a
// screen-space rectangle, the rectangle placed at its transform's world position.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            Vector3 local = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            return rect.rect.Contains(local);
        }
    }
}
