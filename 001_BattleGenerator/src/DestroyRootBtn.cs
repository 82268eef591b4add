/*
 * Destroys the whole root object of this hierarchy when a pointer is released over it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DestroyRootBtn : MonoBehaviour, IPointerUpHandler
{
    public void OnPointerUp(PointerEventData eventData)
    {
        Destroy(transform.root.gameObject);
    }
}
