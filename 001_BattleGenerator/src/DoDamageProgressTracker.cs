/*
 * Adds to quest progress the damage of every damage interaction whose source is the player human.
 */
using TPC_Controller;
using TPC_Controller.DZInteractiveObject;

public class DoDamageProgressTracker : QuestSystem.ProgressTracker
{
    bool _initialized;

    void Update()
    {
        // Subscribes lazily once the player human exists, and the flag keeps it to a single
        // subscription.
        if (!_initialized && TPCStaticActionListner.TPCHuman != null)
        {
            TPCStaticActionListner.TPCHuman.OnAddActiveInteraction += OnAddActiveInteraction;
            _initialized = true;
        }
    }

    void OnDestroy()
    {
        if (TPCStaticActionListner.TPCHuman != null)
        {
            TPCStaticActionListner.TPCHuman.OnAddActiveInteraction -= OnAddActiveInteraction;
        }
    }

    void OnAddActiveInteraction(Interaction interaction)
    {
        var dmg = interaction as DamageInteraction;
        if (dmg != null && dmg.Damag.Source == TPCStaticActionListner.TPCHuman)
        {
            // Progress grows by the damage value that landed, not by the value before blocking.
            IncreaseProgress(dmg.Damag.ValueDamag);
        }
    }
}
