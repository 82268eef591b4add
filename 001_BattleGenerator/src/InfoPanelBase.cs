/*
 * Closes this panel by destroying it on any left mouse button press.
 */
using UnityEngine;

public class InfoPanelBase : MonoBehaviour
{
   private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Destroy(gameObject);
        }
    }
}
