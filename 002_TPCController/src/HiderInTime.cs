/*
 * Hides this object's mesh after a delay. The coroutine first stops WeaponHide from driving
 * visibility and then turns the renderer off; restore cancels a pending hide and hands visibility
 * back to WeaponHide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HiderInTime : MonoBehaviour
{
    IEnumerator ExecuteAfterTime(float time)
    {
        yield return new WaitForSeconds(time);
        GetComponent<WeaponHide>().turned = false;
        GetComponent<SkinnedMeshRenderer>().enabled = false;
    }

    public void hide(float t)
    {
        Debug.Log("hide");
        StartCoroutine(ExecuteAfterTime(t));
    }

    public void restore()
    {
        StopAllCoroutines();
        GetComponent<WeaponHide>().turned = true;
    }
}
