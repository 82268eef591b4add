/*
 * Tutorial step that teaches a sideways dodge. It finds the enemy and the player among all
 * interactive objects. After 3 seconds the enemy attacks, and 0.2 seconds later the time-scale
 * limit is switched on. The step then shows a message and a swipe hint over the movement joystick,
 * which is made active. Each update refills the enemy's health and watches the horizontal axis. A
 * push past 0.3 releases the time limit, hides the joystick, dodges that way and completes the
 * step one second later.
 */
using System.Collections;
using AdapterRPGtoTPC;
using BattleGenerator.Tutorial;
using DZTimeScale;
using TPC_Controller.DZInteractiveObject;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class TSEvade : TutorialStep
{
    [SerializeField]
    private JoystickSwipeHint _joystickSwipeHintPrefab;

    private Human _enemy;
    private DZ_RPG_Engine.HumanCharacter _enemyCharacter;
    private Human _player;
    private TimeScaleLimitContainer _timeScaleLimit;
    private JoystickSwipeHint _joystickSwipeHintInstance;
    private GameObject _blockJoystick;
    private bool _evadeNextFrame;
    private bool _evadeNextFrameLeft;

    protected override void OnStepStart()
    {
        foreach (InteractiveObject o in InteractiveObject.GetAll())
        {
            Human human = o as Human;
            // If several non-player humans exist, the last one in the enumeration becomes the
            // enemy.
            if (human != null && !human.ObjTransform.GetComponent<HumanAdapter>().HumanRPGObject.ControlledByPlayer)
            {
                _enemy = human;
                _enemyCharacter = _enemy.ObjTransform.GetComponent<HumanAdapter>().HumanRPGObject;
            }

            if (human != null && human.ObjTransform.GetComponent<HumanAdapter>().HumanRPGObject.ControlledByPlayer)
            {
                _player = human;
            }
        }

        _blockJoystick = FindObjectOfType<TutorialInitializer>().MoveJoystick;
        _timeScaleLimit = GetComponent<TimeScaleLimitContainer>();
        StartCoroutine(StartStepCoroutine());
    }

    private IEnumerator StartStepCoroutine()
    {
        yield return new WaitForSeconds(3f);
        _enemy.Actions.Attacks.AnyAttack.StartAction();
        yield return new WaitForSeconds(0.2f);
        MediatorUnityAnalytics.SendEvent("Tutorial_Step_Pause2", AnalyticEventOnBtnUp.dictionryForAnalityc);
        _timeScaleLimit.enabled = true;

        yield return new WaitForSecondsRealtime(0.5f);

        MessagesManager.ShowMessage(XLocalization.Get("tutorial01"));

        _joystickSwipeHintInstance = Instantiate(_joystickSwipeHintPrefab, FindObjectOfType<Canvas>().transform);
        // Index 0 of GetComponentsInChildren is the joystick object's own RectTransform, so index
        // 1 is its first descendant.
        _joystickSwipeHintInstance.Target = _blockJoystick.GetComponentsInChildren<RectTransform>()[1];
        _blockJoystick.gameObject.SetActive(true);
    }

    private float _cooldownToAttack = 2f;

    protected override void OnStepFinished()
    {
        MessagesManager.HideMessage();
        StopAllCoroutines();
    }

    protected override void OnStepUpdate(float deltaTime)
    {
        // Refilled every update so the enemy cannot die during this step.
        _enemyCharacter.CurrentHealth = _enemyCharacter.MaxHealth;

        // Retries a dodge that was deferred because the player's Moving action was not yet
        // available.
        if (_evadeNextFrame)
        {
            DoEvade(_evadeNextFrameLeft);
        }

        // The active check makes this run only once, since the joystick is deactivated right
        // inside. Deflections of 0.3 or less are ignored.
        if (_blockJoystick.gameObject.activeSelf && Mathf.Abs(CrossPlatformInputManager.GetAxis("Horizontal")) > 0.3f)
        {
            _timeScaleLimit.enabled = false;
            _blockJoystick.gameObject.SetActive(false);
            DoEvade(CrossPlatformInputManager.GetAxis("Horizontal") < 0f);
            MessagesManager.HideMessage();
            MediatorUnityAnalytics.SendEvent("Tutorial_Step_Avoid", AnalyticEventOnBtnUp.dictionryForAnalityc);
            Destroy(_joystickSwipeHintInstance.gameObject);
            // The step completes one second later, so the dodge runs before the next step takes
            // over.
            Invoke("StepCompleted", 1f);
        }
    }

    private void DoEvade(bool left)
    {
        // When Moving is null, the request and its direction are stored, and OnStepUpdate retries
        // them on each update until a dodge goes through.
        if (_player.Actions.Moving != null)
        {
            if (left)
            {
                _player.Actions.Moving.Move.DodgeToLeft();
            }
            else
            {
                _player.Actions.Moving.Move.DodgeToRight();
            }

            _evadeNextFrame = false;
        }
        else
        {
            _evadeNextFrame = true;
            _evadeNextFrameLeft = left;
        }
    }
}
