/*
 * Shows and animates the quest menu button only while some regular quest has a Completed stage
 * waiting to be collected. It checks once on Start and again whenever InAppsManager raises
 * OnEndManager. It does not listen to quest events, so a stage finished at other times shows only
 * at the next check.
 */
using QuestSystem;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class QuestMenuButtonFlasher : MonoBehaviour
{
    private Animator _animator;
    private Image _image;

    private void Start()
    {
        _animator = GetComponent<Animator>();
        _image = GetComponent<Image>();
        Set(false);

        Check();

        InAppsManager.OnEndManager += OnStoreClosed;
    }

    private void OnDestroy()
    {
        InAppsManager.OnEndManager -= OnStoreClosed;
    }

    private void OnStoreClosed()
    {
        Check();
    }

    private void Check()
    {
        foreach (var quest in QuestSystem.QuestSystem.Instance.GetAllRegularQuests())
        {
            if (quest.Data.Any(d => d.Completed))
            {
                Set(true);
                return;
            }
        }
        Set(false);
    }

    private void Set(bool visible)
    {
        // The Animator is turned off together with the Image, so the flashing stops while the
        // button is hidden.
        _animator.enabled = visible;
        _image.enabled = visible;
    }
}
