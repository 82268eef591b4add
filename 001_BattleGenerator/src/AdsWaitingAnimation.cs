/*
 * Spinner for the ad waiting overlay: every 0.1 seconds of unscaled time it turns 30 degrees about
 * its z axis, so it keeps turning while time scale is zero. After five seconds it destroys its
 * whole root object.
 */
using UnityEngine;

public class AdsWaitingAnimation : MonoBehaviour
{
    private const float _interval = 0.1f;

    private float _timeFromStart;

    private float _nextTime = 0.2f;
    private void Start()
    {
        _nextTime = Time.unscaledTime + _interval;
        _timeFromStart = 0;
    }

    // Update is called once per frame
    void Update()
    {
        _timeFromStart += Time.unscaledDeltaTime;
        
        if (_timeFromStart > 5)
        {
            Destroy(transform.root.gameObject);
            return;
        }
        
        if (Time.unscaledTime < _nextTime)
        {
            return;
        }

        _nextTime = Time.unscaledTime + _interval;
        transform.Rotate(Vector3.forward, -30, Space.Self);
    }
}
