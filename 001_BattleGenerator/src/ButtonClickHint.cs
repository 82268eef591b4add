/*
 * Plays a looping tap hint over a target UI element. It moves to the target's position once, then
 * plays a finger-down animation and tints the target button's image with its pressed color. It can
 * also show a circle and holds for TimeOnButton seconds before restoring the color and playing
 * finger-up. All waits use real time, so the hint keeps running while the game's time scale is
 * lowered.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ButtonClickHint : MonoBehaviour
{
    public RectTransform Target;
    public float TimeOnButton = 0.5f;
    public bool DrawCircle = false;

    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private GameObject _circle;

    private RectTransform _rectTransform;
    private Button _targetButton;
    /// <summary>
    /// The image color captured in Start, used to undo the pressed tint after each cycle and on
    /// destroy.
    /// </summary>
    private Color _buttonImageNormalColor;

    private void Start()
    {
        _rectTransform = GetComponent<RectTransform>();
        // Copied only once, so the hint does not follow the target if the target moves later.
        _rectTransform.position = Target.position;

        _targetButton = Target.GetComponent<Button>();
        if (_targetButton != null)
        {
            _buttonImageNormalColor = _targetButton.GetComponent<Image>().color;
        }

        StartCoroutine(WorkCoroutine());
    }

    private IEnumerator WorkCoroutine()
    {
        while (true)
        {
            _animator.SetBool("down", true);
            // Gives the animator a moment to change state before polling. The loop then waits
            // until the FingerDown state has played through once (normalizedTime reaches 1).
            yield return new WaitForSecondsRealtime(0.1f);
            while (!_animator.GetCurrentAnimatorStateInfo(0).IsName("FingerDown") || _animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                yield return new WaitForEndOfFrame();
            }

            if (_targetButton != null)
            {
                Image image = _targetButton.GetComponent<Image>();
                // Multiplying tints the current color: a white image with a pressedColor of (0.5,
                // 0.5, 0.5, 1) becomes (0.5, 0.5, 0.5, 1).
                image.color *= _targetButton.colors.pressedColor;
            }

            if (DrawCircle)
            {
                _circle.SetActive(true);
            }

            yield return new WaitForSecondsRealtime(TimeOnButton);

            if (DrawCircle)
            {
                _circle.SetActive(false);
            }

            if (_targetButton != null)
            {
                _targetButton.GetComponent<Image>().color = _buttonImageNormalColor;
            }

            _animator.SetBool("down", false);
            yield return new WaitForSecondsRealtime(0.1f);
            while (!_animator.GetCurrentAnimatorStateInfo(0).IsName("FingerUp") || _animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                yield return new WaitForEndOfFrame();
            }

            // Pause between repetitions of the whole tap cycle.
            yield return new WaitForSecondsRealtime(1f);
        }
    }

    private void OnDestroy()
    {
        // Restores the original color in case the hint is destroyed while the button is still
        // tinted.
        if (_targetButton != null && _targetButton.GetComponent<Image>() != null)
        {
            _targetButton.GetComponent<Image>().color = _buttonImageNormalColor;
        }

        StopAllCoroutines();
    }
}
