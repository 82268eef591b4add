/*
 * Sets progress to the lowest of the main character's max health, max strength and max endurance,
 * so the quest follows the weakest of the three.
 */
using UnityEngine;
using QuestSystem;

public class CharacterParameterTracker : ProgressTracker
{
    protected override void SubscribeToProgressIncrease()
    {
        base.SubscribeToProgressIncrease();
        CharacterParamsCard.OnParameterUpgraded += OnUpgraded;
        InAppsManager.OnEndManager += OnUpgraded;
        OnUpgraded();
    }

    protected override void UnsubscribeToProgressIncrease()
    {
        base.UnsubscribeToProgressIncrease();
        CharacterParamsCard.OnParameterUpgraded -= OnUpgraded;
        InAppsManager.OnEndManager -= OnUpgraded;
    }

    void OnUpgraded()
    {
        // Recomputed after each parameter upgrade, after the in-app manager's end event and once
        // on subscribing. For example, values 5, 3 and 7 give progress 3.
        var finalValue = Mathf.Min(GameData.GetGameData().MainCharacter.MaxHealth, GameData.GetGameData().MainCharacter.MaxSterngth, GameData.GetGameData().MainCharacter.MaxEndurence);
        SetProgress(finalValue);
    }
}
