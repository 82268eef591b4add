/*
 * Tutorial step that teaches a held attack. It finds the enemy and the player, raises the enemy's
 * max health to 1e7 after storing the old value, and subscribes to the player's new interactions.
 * A coroutine waits for the enemy's block action, starts it, limits time scale and shows a message
 * and hint. It then swaps the attack button's EventTrigger entries for pointer-down and pointer-up
 * handlers. Holding past 0.2 real seconds releases the time limit and starts the player's attack.
 * The first counted attack interaction gets a power multiplier of 3 and completes the step.
 * Finishing or destroying the step restores the button's entries and the enemy's health.
 */
using System.Collections;
using System.Collections.Generic;
using AdapterRPGtoTPC;
using BattleGenerator.Tutorial;
using DZTimeScale;
using TPC_Controller;
using TPC_Controller.DZInteractiveObject;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TSPowerAttack : TutorialStep
{
    [SerializeField]
    private ButtonClickHint _buttonClickHintPrefab;

    private Human _enemy;
    private DZ_RPG_Engine.HumanCharacter _enemyCharacter;
    private Human _player;
    private TimeScaleLimitContainer _timeScaleLimit;
    private ButtonClickHint _buttonClickHintInstance;
    private Button _attackButton;
    /// <summary>
    /// Default written back in OnStepFinished and OnDestroy when no enemy was found to overwrite
    /// it.
    /// </summary>
    private float _enemieMaxHealth = 10f;

    private float _pressTime;
    private bool _pressed;
    private readonly List<EventTrigger.Entry> _attackButtonEvents = new List<EventTrigger.Entry>();
    private bool _analyticsSent;

    protected override void OnStepStart()
    {
        foreach (InteractiveObject o in InteractiveObject.GetAll())
        {
            Human human = o as Human;
            if (human != null && !human.ObjTransform.GetComponent<HumanAdapter>().HumanRPGObject.ControlledByPlayer)
            {
                _enemy = human;
                _enemyCharacter = _enemy.ObjTransform.GetComponent<HumanAdapter>().HumanRPGObject;
                _enemieMaxHealth = _enemyCharacter.MaxHealth;
                // The huge max health, together with the refill in every update, keeps the enemy
                // alive for the whole step.
                _enemyCharacter.MaxHealth = 1e7f;
                _enemyCharacter.CurrentHealth = _enemyCharacter.MaxHealth;
            }

            if (human != null && human.ObjTransform.GetComponent<HumanAdapter>().HumanRPGObject.ControlledByPlayer)
            {
                _player = human;
            }
        }

        TPCStaticActionListner.TPCHuman.OnAddActiveInteraction += OnAddActiveInteraction;
        _timeScaleLimit = GetComponent<TimeScaleLimitContainer>();
        _attackButton = FindObjectOfType<TutorialInitializer>().AttackButton;
        StartCoroutine(StartStepCoroutine());
    }

    private void OnAddActiveInteraction(Interaction interaction)
    {
        // Ignores interactions added while the button has been held for less than 0.2 seconds.
        // Once the hold passes 0.2 seconds, or the button is released, any attack interaction
        // counts.
        if (_pressed && _pressTime < 0.2f)
        {
            return;
        }

        AttackInteraction attack = interaction as AttackInteraction;
        if (attack != null)
        {
            // The multiplier is set on the interaction before StepCompleted runs.
            attack.PowerMultiplier = 3f;
            StepCompleted();
        }
    }

    private IEnumerator StartStepCoroutine()
    {
        // Polls every fixed update until the enemy has a block action to start.
        while (_enemy.Actions.Attacks.BlockStart == null)
        {
            yield return new WaitForFixedUpdate();
        }

        _enemy.Actions.Attacks.BlockStart.StartAction();

        yield return new WaitForSeconds(1f);
        _timeScaleLimit.enabled = true;
        MediatorUnityAnalytics.SendEvent("Tutorial_Step_Pause3", AnalyticEventOnBtnUp.dictionryForAnalityc);

        yield return new WaitForSecondsRealtime(0.5f);

        MessagesManager.ShowMessage(XLocalization.Get("tutorial02"));

        _buttonClickHintInstance = Instantiate(_buttonClickHintPrefab, FindObjectOfType<Canvas>().transform);
        _buttonClickHintInstance.Target = _attackButton.GetComponent<RectTransform>();
        _buttonClickHintInstance.TimeOnButton = 2f;
        _buttonClickHintInstance.DrawCircle = true;

        _attackButton.gameObject.SetActive(true);
        EventTrigger eventTrigger = _attackButton.GetComponent<EventTrigger>();

        // Keeps the button's original entries so OnStepFinished can put them back. While the step
        // runs, the button only records pointer down and up.
        foreach (EventTrigger.Entry entry in eventTrigger.triggers)
        {
            _attackButtonEvents.Add(entry);
        }

        eventTrigger.triggers.Clear();

        EventTrigger.Entry trigger = new EventTrigger.Entry();
        trigger.callback.AddListener(data =>
        {
            _pressed = true;
            // Each press restarts the hold timer, which OnStepUpdate advances.
            _pressTime = 0f;
        });
        trigger.eventID = EventTriggerType.PointerDown;
        eventTrigger.triggers.Add(trigger);

        trigger = new EventTrigger.Entry();
        trigger.callback.AddListener(data =>
        {
            _pressed = false;
        });
        trigger.eventID = EventTriggerType.PointerUp;
        eventTrigger.triggers.Add(trigger);
    }

    protected override void OnStepUpdate(float deltaTime)
    {
        _enemyCharacter.CurrentHealth = _enemyCharacter.MaxHealth;
        RotateEnemy();
        if (_pressed)
        {
            // Unscaled time lets the hold count while the time scale is limited. At 60 frames per
            // second, the 0.2 second threshold is passed on about the 13th frame.
            _pressTime += Time.unscaledDeltaTime;
            if (_pressTime > 0.2f)
            {
                if (!_analyticsSent)
                {
                    MediatorUnityAnalytics.SendEvent("Tutorial_Step_ForceAttack", AnalyticEventOnBtnUp.dictionryForAnalityc);
                    _analyticsSent = true;
                }
                _timeScaleLimit.enabled = false;
                // The prepare action is restarted on every update while it exists. Otherwise the
                // forward attack starts once, and clearing _pressed stops it from repeating.
                if (_player.Actions.Attacks.StartPrepering != null)
                {
                    _player.Actions.Attacks.StartPrepering.StartAction();
                }
                else if (_player.Actions.Attacks.AttackToForward != null)
                {
                    _pressed = false;
                    _player.Actions.Attacks.AttackToForward.StartAction();
                }
            }
        }
    }

    private void RotateEnemy()
    {
        if (_enemy == null || _enemy.ObjTransform == null || _enemy.Actions.Moving.Move == null || _player == null || _player.ObjTransform == null)
        {
            return;
        }

        // Puts the player's position into the enemy's local space. With the player in front (z >
        // 0), the turn axis is the x of the normalized direction: local (3, 0, 4) gives 0.6. With
        // the player behind, the enemy turns at full rate (±1) toward the player's side.
        Vector3 enemyPlayerPos = _enemy.ObjTransform.InverseTransformPoint(_player.ObjTransform.position);
        if (enemyPlayerPos.z > 0f)
        {
            _enemy.Actions.Moving.Move.TurnAxis = enemyPlayerPos.normalized.x * 1f;
        }
        else
        {
            _enemy.Actions.Moving.Move.TurnAxis = Mathf.Sign(enemyPlayerPos.x);
        }

    }

    protected override void OnStepFinished()
    {
        TPCStaticActionListner.TPCHuman.OnAddActiveInteraction -= OnAddActiveInteraction;
        MessagesManager.HideMessage();
        // Stops the enemy's turning that RotateEnemy was driving, if it has a Moving action.
        if (_enemy.Actions.Moving != null)
        {
            _enemy.Actions.Moving.Move.TurnAxis = 0;
        }

        if (_buttonClickHintInstance != null)
        {
            Destroy(_buttonClickHintInstance.gameObject);
        }

        EventTrigger eventTrigger = _attackButton.GetComponent<EventTrigger>();
        // Drops the temporary press handlers and puts back the entries saved when the step began.
        eventTrigger.triggers.Clear();
        foreach (EventTrigger.Entry entry in _attackButtonEvents)
        {
            eventTrigger.triggers.Add(entry);
        }

        _enemyCharacter.MaxHealth = _enemieMaxHealth;
        _enemyCharacter.CurrentHealth = _enemieMaxHealth;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Restores health when the step is destroyed without finishing. The null check covers a
        // step that never found an enemy.
        if (_enemyCharacter != null)
        {
            _enemyCharacter.MaxHealth = _enemieMaxHealth;
            _enemyCharacter.CurrentHealth = _enemieMaxHealth;
        }
    }
}
