/*
 * Segmented bar of child Images that either fills in proportion to Progress or, when Marquee is
 * set, moves a four-segment window along the bar every 0.1 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour
{
    public bool Marquee;
    public float Progress;

    private const int _marqueeLength = 4;
    private const float _marqueeTimeout = 0.1f;

    private Image[] _images;
    private Sprite _spriteOn;
    private Sprite _spriteOff;

    private int _currentProgress = -1;
    private int _marqueePosition = 100;

    private void Start()
    {
        _images = GetComponentsInChildren<Image>();
        // The first image supplies the lit sprite and the last image the unlit one.
        _spriteOn = _images[0].sprite;
        _spriteOff = _images[_images.Length - 1].sprite;

        foreach (var image in _images)
        {
            image.sprite = _spriteOff;
        }

        InvokeRepeating("TickMarquee", 0f, _marqueeTimeout);
    }

    private void Update()
    {
        if (!Marquee)
        {
            UpdateNotMarquee();
        }
    }

    private void TickMarquee()
    {
        if (!Marquee)
        {
            return;
        }

        _marqueePosition++;
        for (var i = 0; i < _images.Length; i++)
        {
            // For bars of up to 100 images, a position starting at 100 keeps i minus it negative,
            // so the remainder plus the image count lies between 1 and the count, and at most four
            // segments light. For example, 10 images at position 101 light images 2 to 5.
            var isSpriteOn = (i - _marqueePosition) % _images.Length + _images.Length <= _marqueeLength;
            _images[i].sprite = isSpriteOn
                ? _spriteOn
                : _spriteOff;
        }
    }

    private void UpdateNotMarquee()
    {
        var progressItem = (int) (Progress * _images.Length);
        progressItem = Mathf.Clamp(progressItem, 0, _images.Length);

        if (progressItem == _currentProgress)
        {
            return;
        }

        // The bar never shrinks except back to zero. For example, 0.57 of 10 images lights 5, and
        // a later 0.42 is ignored.
        if (progressItem > 0 && progressItem <= _currentProgress)
        {
            return;
        }

        for (var i = 0; i < _images.Length; i++)
        {
            _images[i].sprite = i < progressItem
                ? _spriteOn
                : _spriteOff;
        }

        _currentProgress = progressItem;
    }
}
