/*
 * Tutorial step in which the player must kill the single enemy. On start it picks the first
 * non-player human, subscribes to HumanAdapter.OnKillingHum and keeps that enemy at full health
 * every frame. After 2.5 s it enables the enemy AI and the hidden controls, heals the enemy once
 * more, stops the healing and shows a hint. When that enemy dies, it enables the
 * TimeScaleLimitContainer for one second and then completes the step.
 */
using System.Collections;
using UnityEngine;
using DZ_RPG_Engine;
using AdapterRPGtoTPC;
using DZTimeScale;
using TPC_Controller;
using TPC_Controller.DZInteractiveObject;

/// <summary>
/// Скрипт, отвечающий за лечение врага в обучении и за обработку его убийства героем.
/// </summary>
public class TSKill : BattleGenerator.Tutorial.TutorialStep
{
    private Human _enemy;
    private HumanCharacter _enemyCharacter;
    private Human _player;
    private TimeScaleLimitContainer _timeScaleLimit;
    private bool _isHealingEnemy = true;

    protected override void OnStepStart()
    {
        foreach (InteractiveObject item in InteractiveObject.GetAll())
        {
            Human human = item as Human;
            if (human != null)
            {
                // Assumes every Human has a HumanAdapter. The first one not controlled by the
                // player becomes the enemy.
                if(!human.ObjTransform.GetComponent<HumanAdapter>().HumanRPGObject.ControlledByPlayer)
                {
                    _enemy = human;
                    _enemyCharacter = human.ObjTransform.GetComponent<HumanAdapter>().HumanRPGObject;
                    break;
                }
            }
        }

        _timeScaleLimit = GetComponent<TimeScaleLimitContainer>();
        
        HumanAdapter.OnKillingHum += OnKillingHum;
        
        // Invoke finds StartStepDelayed by name, so renaming it leaves the controls hidden and the
        // enemy healing forever.
        Invoke("StartStepDelayed", 2.5f);
    }

    private void StartStepDelayed()
    {
        if (_enemy != null && _enemy.ObjTransform.GetComponent<AICharacterAdapter>() != null)
        {            
            _enemy.ObjTransform.GetComponent<AICharacterAdapter>().enabled = true;
        }
        TutorialInitializer initializer = FindObjectOfType<TutorialInitializer>();
        initializer.AttackButton.gameObject.SetActive(true);
        initializer.MoveJoystick.gameObject.SetActive(true);
        initializer.EnemyHpBar.SetActive(true);

        if (_enemyCharacter != null)
        {
            _enemyCharacter.CurrentHealth = _enemyCharacter.MaxHealth;
        }

        _isHealingEnemy = false;
        MessagesManager.ShowMessage(XLocalization.Get("tutorial03"));
        MessagesManager.HideMessage(3);
        MediatorUnityAnalytics.SendEvent("Tutorial_Step_Pause4", AnalyticEventOnBtnUp.dictionryForAnalityc);
    }

    protected override void OnStepUpdate(float deltaTime)
    {
        if (_isHealingEnemy)
        {
            // Requires that an enemy was found. Until the delay ends, damage is undone each frame,
            // so the enemy cannot die early.
            _enemyCharacter.CurrentHealth = _enemyCharacter.MaxHealth;
        }
    }

    private void OnKillingHum(HumanCharacter humanCharacter, HumanCharacter character)
    {
        // Deaths of any other character are ignored.
        if (character != _enemyCharacter)
        {
            return;
        }

        MediatorUnityAnalytics.SendEvent("Tutorial_Step_Finish", AnalyticEventOnBtnUp.dictionryForAnalityc);
        StartCoroutine(SlowMoKillCoroutine());
    }

    /// <summary>
    /// Небольшая задержка перед завершением обучения.
    /// </summary>
    private IEnumerator SlowMoKillCoroutine()
    {
        if (_timeScaleLimit != null)
            _timeScaleLimit.enabled = true;

        // WaitForSeconds counts scaled time, so any time-scale change made by the container alters
        // how long this wait lasts in real time.
        yield return new WaitForSeconds(1);

        if (_timeScaleLimit != null)
            _timeScaleLimit.enabled = false;

        StepCompleted();
    }

    protected override void OnStepFinished()
    {
        // The handler is also removed in OnDestroy, so it is gone whether the step finishes or the
        // object is destroyed first.
        HumanAdapter.OnKillingHum -= OnKillingHum;
        MessagesManager.HideMessage(0f);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        HumanAdapter.OnKillingHum -= OnKillingHum;
    }
}
