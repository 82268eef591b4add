/*
 * Final tutorial step. On start it destroys the player's character, and it completes itself after
 * _duration seconds of accumulated frame time. Whether it ends by the timer or earlier through
 * SkipStep, finishing sends a skip event if time remained, leaves the preloaded panel as the only
 * entry in the menu window stack, saves TutorialProgress as 1 and loads the main menu.
 */
using UnityEngine;
using AdapterRPGtoTPC;
using DZ_RPG_Engine;
using GladiatorMainMenu;

namespace BattleGenerator.Tutorial
{
    /// <summary>
    /// Тутор в виде кат-сцены, которая показывается игроку, когда он завершил обучение.
    /// Через какое-то время кат-сцена завершается и игрок переносится в игровое меню.
    /// </summary>
    public class TSCutsceneFinal : TutorialStep
    {
        [SerializeField]
        private RectTransform _preloadedPanel;
        private float _timer;
        /// <summary>
        /// Сколько секунд будет идти кат-сцена.
        /// </summary>
        [SerializeField]
        private float _duration = 5;
        

        protected override void OnStepStart()
        {
            _timer = 0;

            Transform player = null;
            // Keeps the last player-controlled human it finds, and that character's whole root
            // object is destroyed.
            foreach (RPGGameObject item in RPGGOTransformsManager.GetAllRPG())
            {
                if (item is HumanCharacter human)
                {
                    if (human.ControlledByPlayer)
                    {
                        player = RPGGOTransformsManager.GetTransform(item);
                    }
                }
            }

            if (player != null)
            {
                Destroy(player.root.gameObject);
            }
            MediatorUnityAnalytics.SendEvent("CutScene2_Start", AnalyticEventOnBtnUp.dictionryForAnalityc);
        }

        protected override void OnStepUpdate(float deltaTime)
        {
            _timer += deltaTime;

            // deltaTime comes from the base Update as Time.deltaTime, so with the default of 5 the
            // step completes after about five seconds of scaled time.
            if (_timer >= _duration)
                StepCompleted();
        }

        protected override void OnStepFinished()
        {
            // The timer is still short of _duration only when the step ends before the timer
            // completes it.
            if (_timer < _duration)
                MediatorUnityAnalytics.SendEvent("CutScene2_Skip", AnalyticEventOnBtnUp.dictionryForAnalityc);
            
            GladiatorMainMenu.MainMenuManager.WindowPrefubsStack.Clear();
            GladiatorMainMenu.MainMenuManager.WindowPrefubsStack.Push(_preloadedPanel);

            //Завершение обучения и выкидывание игрока в игровое меню.
            GameData.Unload();
            GameData.GetGameData().TutorialProgress = 1;
            GameData.GetGameData().Save();
            SceneSwitcher.SwitchScene(Scene.MainMenu);
        }
    }
}
