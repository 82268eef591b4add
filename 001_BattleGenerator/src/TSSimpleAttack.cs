/*
 * Tutorial step that teaches a single tap attack. One second after the step starts, it limits time
 * scale, sends an analytics event and shows a message. It then adds a tap hint over the attack
 * button, activates the button and listens for clicks. A click releases the time limit, hides the
 * button, sends an analytics event and completes the step. Finishing hides the message, removes
 * the listener and destroys the hint.
 */
using System.Collections;
using BattleGenerator.Tutorial;
using DZTimeScale;
using TPC_Controller.DZInteractiveObject;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TSSimpleAttack : TutorialStep
{
    [SerializeField]
    private ButtonClickHint _buttonClickHintPrefab;

    private TimeScaleLimitContainer _timeScaleLimit;
    private ButtonClickHint _buttonClickHintInstance;
    private Button _attackButton;

    protected override void OnStepStart()
    {
        _attackButton = FindObjectOfType<TutorialInitializer>().AttackButton;
        _timeScaleLimit = GetComponent<TimeScaleLimitContainer>();
        StartCoroutine(StartStepCoroutine());
    }

    private IEnumerator StartStepCoroutine()
    {
        yield return new WaitForSeconds(1f);
        _timeScaleLimit.enabled = true;
        MediatorUnityAnalytics.SendEvent("Tutorial_Step_Pause1", AnalyticEventOnBtnUp.dictionryForAnalityc);
        MessagesManager.ShowMessage(XLocalization.Get("tutorial00"));

        _buttonClickHintInstance = Instantiate(_buttonClickHintPrefab, FindObjectOfType<Canvas>().transform);
        _buttonClickHintInstance.Target = _attackButton.GetComponent<RectTransform>();
        // A short hold on the button for this simple-tap hint; the circle stays off by default.
        _buttonClickHintInstance.TimeOnButton = 0.5f;

        _attackButton.gameObject.SetActive(true);
        _attackButton.onClick.AddListener(AttackClick);
    }

    private void AttackClick()
    {
        _timeScaleLimit.enabled = false;
        _attackButton.gameObject.SetActive(false);
        MediatorUnityAnalytics.SendEvent("Tutorial_Step_Attack", AnalyticEventOnBtnUp.dictionryForAnalityc);
        StepCompleted();
    }

    protected override void OnStepFinished()
    {
        MessagesManager.HideMessage();
        // The null checks cover a step that finishes before its coroutine has set up the button
        // listener or the hint.
        if (_attackButton != null)
        {
            _attackButton.onClick.RemoveListener(AttackClick);
        }
        if (_buttonClickHintInstance != null)
        {
            Destroy(_buttonClickHintInstance.gameObject);
        }
    }
}
