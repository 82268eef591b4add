/*
 * Shows a loading indicator and spins it while a purchase is in progress. StartSpin starts a
 * coroutine that turns the indicator 30 degrees every 0.1 seconds. InAppsManager.OnEndPurchase,
 * which is subscribed from Start to OnDestroy, stops the coroutine and hides the indicator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InAppsLoadingSpinner : MonoBehaviour
{
    [SerializeField]
    private Transform _spinner;

    private Coroutine _spinCoroutine;

    // Use this for initialization
    void Start()
    {
        InAppsManager.OnEndPurchase += EndSpin;
    }

    private void OnDestroy()
    {
        InAppsManager.OnEndPurchase -= EndSpin;
    }

    public void StartSpin()
    {
        _spinner.gameObject.SetActive(true);
        // Stopping any earlier coroutine keeps repeated StartSpin calls from stacking rotations.
        if (_spinCoroutine != null)
        {
            StopCoroutine(_spinCoroutine);
        }
        _spinCoroutine = StartCoroutine(Spin());
    }

    /// <summary>
    /// goldCount only matches the OnEndPurchase signature; the method does not read it.
    /// </summary>
    public void EndSpin(int goldCount)
    {
        if (_spinCoroutine != null)
        {
            StopCoroutine(_spinCoroutine);
            _spinCoroutine = null;
        }
        _spinner.gameObject.SetActive(false);
    }

    IEnumerator Spin()
    {
        while (true)
        {
          _spinner.Rotate(Vector3.back, 30f); 
            yield return new WaitForSeconds(0.1f);
        }
    }
}
