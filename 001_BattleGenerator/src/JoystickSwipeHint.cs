/*
 * Plays a looping swipe gesture over a joystick target. The hand first rests for TimeOnSide real
 * seconds with its animator off. Then it flips 180 degrees, restarts its animation and slides
 * sideways across the target. It holds again and then snaps back to the target's center. Unscaled
 * time drives every step, so the hint moves while game time is slowed.
 */
using System.Collections;
using UnityEngine;

public class JoystickSwipeHint : MonoBehaviour
{
    public RectTransform Target;
    public float TimeOnSide = 0.5f;

    private RectTransform _rectTransform;
    private Color _buttonImageNormalColor;
    private Animator _animator;
    private Canvas _canvas;

    private void Start()
    {
        _rectTransform = GetComponent<RectTransform>();
        _rectTransform.position = Target.position;
        _animator = GetComponentInChildren<Animator>();
        // Only the first Canvas found is used. Its scaleFactor converts the target's rect width
        // into screen-space movement.
        _canvas = FindObjectOfType<Canvas>();
        StartCoroutine(WorkCoroutine());
    }

    private IEnumerator WorkCoroutine()
    {
        while (true)
        {
            _animator.enabled = false;
            yield return new WaitForSecondsRealtime(TimeOnSide);

            _animator.enabled = true;
            _animator.gameObject.transform.localRotation = Quaternion.Euler(0, 0, 180);

            _animator.SetTrigger("reset");

            // i runs from 0 to -1 at twice the real-time rate, so the slide takes about half a
            // second. The offset grows to half the target's scaled width. For example, a width of
            // 200 with scaleFactor 1.5 ends 150 units right of center.
            for (float i = 0; i > -1; i -= Time.unscaledDeltaTime * 2)
            {
                float x = -i * Target.rect.width * _canvas.scaleFactor * 0.5f;
                _rectTransform.position = Target.position + new Vector3(x, 0f);
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForSecondsRealtime(TimeOnSide);

            _animator.gameObject.transform.localRotation = Quaternion.identity;
            _rectTransform.position = Target.position;
        }
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }
}
