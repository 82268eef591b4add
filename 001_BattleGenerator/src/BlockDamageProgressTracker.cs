/*
 * Turns damage that the player blocks into quest progress.
 */
using TPC_Controller;
using TPC_Controller.DZInteractiveObject;

public class BlockDamageProgressTracker : QuestSystem.ProgressTracker
{
    bool _initialized;

    void Update()
    {
        // The player human can appear after this tracker starts, so the handler is attached on the
        // first frame it exists, and the flag stops it being subscribed again.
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
        if (dmg != null && dmg.SubmessiveObject == TPCStaticActionListner.TPCHuman)
        {
            // The blocked amount is the damage before blocking minus the damage that landed. For
            // example, 30 before and 12 landed adds 18, and a hit that lands in full adds nothing.
            var blockedValue = dmg.DamageBeforeBlock - dmg.Damag.ValueDamag;
            if (blockedValue > 0)
            {
                IncreaseProgress(blockedValue);
            }
        }
    }
}
