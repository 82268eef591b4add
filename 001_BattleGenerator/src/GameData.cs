/*
 * Keeps the player's persistent state (main character, owned items, progress counters, gold,
 * completed one-time purchases and dated gold rewards) as one lazily created instance,
 * binary-serialized to a file in the persistent data path. GetGameData returns the cached instance
 * or builds one. It makes a fresh default when the file is missing, empty or unreadable. Otherwise
 * it deserializes the file, relinks carried objects to the character, fills lists that load as
 * null and folds in legacy PlayerPrefs progress keys. Changes stay in memory until Save rewrites
 * the file, and Unload drops the cache so the next GetGameData reads the file again.
 */
using UnityEngine;
using DZ_RPG_Engine;
using System;
using System.IO;
using System.Collections.Generic;

[Serializable]
public class GameData
{
    /// <summary>
    /// Gold payout that falls due once the current time passes Date; ID holds the id of the
    /// purchase that scheduled it and is empty by default.
    /// </summary>
    [Serializable]
    public struct GoldRewardByDate
    {
        private int _gold;

        private DateTime _date;

        // for delete rewarded dates after in app purhased
        private string _id;

        public GoldRewardByDate(int gold, DateTime date, string id = "")
        {
            _gold = gold;
            _date = date;
            _id = id;
        }

        public int Gold
        { get { return _gold; } }

        public DateTime Date
        { get { return _date; } }

        public string ID
        { get { return _id; } }
    }

    /// <summary>
    /// Set by the constructor for a new game or restored from the file; after loading, GetGameData
    /// relinks its carried objects back to it.
    /// </summary>
    private HumanCharacter _mainCharacter;

    public HumanCharacter MainCharacter
    {
        get
        {
            return _mainCharacter;
        }
    }

    /// <summary>
    /// Every item the player owns. The constructor seeds it with the starting sword and purchase
    /// bundles append to it, with no duplicate check.
    /// </summary>
    private List<RPGGameObject> _purchasedItems = new List<RPGGameObject>();


    public void AddPurchasedItem(RPGGameObject rpgGameObject)
    {
        _purchasedItems.Add(rpgGameObject);
    }

    /// <summary>
    /// Returns an array copy, so callers can iterate it while the list itself is added to or
    /// cleared.
    /// </summary>
    public RPGGameObject[] GetPurchasedItems()
    {
        return _purchasedItems.ToArray();
    }

    public void ClearPuchasedItems()
    {
        _purchasedItems.Clear();
    }

    private int _tutorialProgress = 0;

    public int TutorialProgress
    {
        get 
        {
            return _tutorialProgress;
        }
        set
        {
            _tutorialProgress = value;
        }
    }

    /// <summary>
    /// Stays -1 until after-story progress is recorded; the legacy migration in GetGameData can
    /// only raise it.
    /// </summary>
    private int _afterStoryProgress = -1;

    public int AfterStoryProgress
    {
        get
        {
            return _afterStoryProgress;
        }
        set
        {
            _afterStoryProgress = value;
        }
    }

    private int _currentProgress = 0;

    public static System.Action<int> OnRaitingChanged = null;
    /// <summary>
    /// The value is clamped to 0..45 before the comparison, so setting 50 while already at 45
    /// raises nothing. The event fires before the field is written, so a handler reading
    /// CurrentProgress still sees the old value: going from 10 to 12 calls OnRaitingChanged(12)
    /// while CurrentProgress is still 10.
    /// </summary>
    public int CurrentProgress
    {
        get 
        { 
            return _currentProgress; 
        }
        set
        {
            value = Mathf.Clamp(value, 0, 45);
            if (_currentProgress != value)
            {
                if (OnRaitingChanged != null)
                    OnRaitingChanged(value);
            }

            _currentProgress = value;
        }
    }

    private int _currentGold = 0;

    public static System.Action<int> OnGoldChanged;
    /// <summary>
    /// OnGoldChanged fires only when the value changes and a handler exists. The field is assigned
    /// before the call, so handlers read the new amount. There is no clamping, so negative values
    /// are stored as given.
    /// </summary>
    public int CurrentGold
    {
        get 
        { 
            return _currentGold; 
        }
        set
        {
            if (_currentGold != value && OnGoldChanged != null)
            {
                _currentGold = value;
                OnGoldChanged(value);
            }

            _currentGold = value;
        }
    }

    /// <summary>
    /// Ids of one-time purchases already granted, checked so that a bundle is applied only once;
    /// GetGameData replaces a null loaded from an older save.
    /// </summary>
    private List<String> _complitedNonConcumeblePurchases = new List<string>();

    public List<String> ComplitedNonConcumeblePurchases
    {
        get
        { return _complitedNonConcumeblePurchases; }
        set
        { _complitedNonConcumeblePurchases = value; }
    }

    /// <summary>
    /// Pending dated payouts. Each bundle appends its entries in date order, and
    /// InAppNotificationCheck schedules from the entry at index 0.
    /// </summary>
    private List<GoldRewardByDate>  _rewardsByDates = new List<GoldRewardByDate>();

    public List<GoldRewardByDate> RewardsByDates
    {
        get
        { return _rewardsByDates; }
        set
        { _rewardsByDates = value; }
    }

    /// <summary>
    /// Pays out every reward whose date has passed, removes it and returns the paid entries, or an
    /// empty array when none are due. Each payout goes through CurrentGold, so OnGoldChanged fires
    /// once per reward. Nothing is saved here.
    /// </summary>
    public GoldRewardByDate[] TryExecuteRewardsOnCurrentDate()
    {
        List<GoldRewardByDate> executedRewordsByDate = new List<GoldRewardByDate>();
        for (int i = 0; i < _rewardsByDates.Count; i++)
        {
            if (System.DateTime.Now > _rewardsByDates[i].Date)
            {
                CurrentGold += _rewardsByDates[i].Gold;
                executedRewordsByDate.Add(_rewardsByDates[i]);
                // Stepping i back after RemoveAt makes the loop recheck the element that shifted
                // into slot i: with A and B both due, removing A at 0 moves B to 0 and the next
                // pass checks index 0 again.
                _rewardsByDates.RemoveAt(i);
                i--;
            }
        }
        // Reschedules the notification for whichever reward is now first, if any remain.
        InAppNotificationCheck();
        return executedRewordsByDate.ToArray();
    }

    /// <summary>
    /// Grants a one-time bundle once per id: stat boosts, a fixed item set, immediate gold and
    /// fifteen daily rewards. An unrecognised id grants nothing but is still recorded as completed.
    /// Nothing is saved here.
    /// </summary>
    public void AddComplitedNonConsameblePurchase(string id)
    {
        if (_complitedNonConcumeblePurchases.Contains(id))
            return;

        // Midnight today, so each reward falls due at the start of a following day: the first on
        // tomorrow's date, the last fifteen days out.
        var currentDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
        switch (id)
        {
            case "com.lornemex.gg.start.pack.low":
                GameData.GetGameData().MainCharacter.MaxSterngth += 5;
                GameData.GetGameData().MainCharacter.MaxHealth += 5;
                GameData.GetGameData().MainCharacter.MaxEndurence += 5;

                GetGameData().AddPurchasedItem(RPGObjectsAsset.Instance.GetWeapon(4, WeaponType.Sword));
                GetGameData().AddPurchasedItem(RPGObjectsAsset.Instance.GetWeapon(7, WeaponType.Sword));
                GetGameData().AddPurchasedItem(RPGObjectsAsset.Instance.GetWeapon(1, WeaponType.WeaponShield));
                GetGameData().AddPurchasedItem(RPGObjectsAsset.Instance.GetWeapon(0, WeaponType.Spear));
                GetGameData().AddPurchasedItem(RPGObjectsAsset.Instance.GetCloth(0));

                GameData.GetGameData().CurrentGold += 3500;

                // Fifteen payouts of 500 gold, 7500 in total, one per day from tomorrow.
                for (int i = 0; i < 15; i++)
                {
                    currentDate = currentDate.AddDays(1);
                    _rewardsByDates.Add(new GoldRewardByDate(500, currentDate, id));
                }

                break;

            case "com.lornemex.gg.start.pack.medium":
                GameData.GetGameData().MainCharacter.MaxSterngth += 10;
                GameData.GetGameData().MainCharacter.MaxHealth += 10;
                GameData.GetGameData().MainCharacter.MaxEndurence += 10;

                GetGameData().AddPurchasedItem(RPGObjectsAsset.Instance.GetWeapon(4, WeaponType.Sword));
                GetGameData().AddPurchasedItem(RPGObjectsAsset.Instance.GetWeapon(7, WeaponType.Sword));
                GetGameData().AddPurchasedItem(RPGObjectsAsset.Instance.GetWeapon(1, WeaponType.WeaponShield));
                GetGameData().AddPurchasedItem(RPGObjectsAsset.Instance.GetWeapon(0, WeaponType.Spear));
                GetGameData().AddPurchasedItem(RPGObjectsAsset.Instance.GetCloth(0));


                GameData.GetGameData().CurrentGold += 11000;

                // Same schedule at 800 gold a day, 12000 in total.
                for (int i = 0; i < 15; i++)
                {
                    currentDate = currentDate.AddDays(1);
                    _rewardsByDates.Add(new GoldRewardByDate(800, currentDate, id));
                }

                break;
        }

        InAppNotificationCheck();
        // Recorded after granting, so a repeated call with this id returns at the Contains check.
        _complitedNonConcumeblePurchases.Add(id);
    }

    /// <summary>
    /// Schedules one local notification, for the reward at index 0 only; does nothing once the list
    /// is empty.
    /// </summary>
    private void InAppNotificationCheck()
    {
        if(_rewardsByDates.Count > 0)
        {
            var waitingTime = _rewardsByDates[0].Date - DateTime.Now;
            int waitingSeconds = (int)waitingTime.TotalSeconds + DateTime.Now.Hour * 3600;
            NotifyController.SetNotificationStatic(NotificationType.starterPackInApp, waitingSeconds);
        }
    }

    /// <summary>
    /// Renaming this file makes existing saves invisible, and GetGameData then starts a new default
    /// game.
    /// </summary>
    private const string _saveFileName = "gladiatorSaveFile_ver03.bin";

    static GameData _instance;

    /// <summary>
    /// Builds a new-game state: a player-controlled character plus the starting sword, which is
    /// added to the owned items and carried on the back. Being protected, outside code gets
    /// instances from GetGameData or Clear.
    /// </summary>
    protected GameData()
    {
        _mainCharacter = new HumanCharacter(Vector3.zero, new Quaternion(), 3, 10, 80);
        _mainCharacter.ControlledByPlayer = true;

        RPGGameObject firstWeaponShort = RPGObjectsAsset.Instance.GetWeapon(3, WeaponType.Sword);
        AddPurchasedItem(firstWeaponShort);
        _mainCharacter.ClosedOnHuman.TryCarryObject(CarringType.BackShort, firstWeaponShort);
    }

    public static GameData GetGameData()
    {
        if (_instance != null)
            return _instance;

        if (!File.Exists(Path.Combine(Application.persistentDataPath, _saveFileName)))
        {
            _instance = new GameData();
        }
        else 
        {
            var data = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, _saveFileName));
            // A zero-length file is deleted and replaced with a default in memory only; nothing is
            // written until the next Save.
            if (data.Length == 0)
            {
                File.Delete(Path.Combine(Application.persistentDataPath, _saveFileName));
                _instance = new GameData();
            }

        }
    

        // Any newly created default returns here, so the PlayerPrefs migration below runs only for
        // games loaded from a file.
        if (_instance != null)
            return _instance;

        System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

        using (Stream fs = new FileStream(Path.Combine(Application.persistentDataPath, _saveFileName), FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            try
            {
                _instance = formatter.Deserialize(fs) as GameData;
            }
            catch (Exception ex)
            {
                // On a corrupt or unreadable save the game starts over with a default and shows
                // the error dialog. The read stream is closed first, so Save can recreate the same
                // file and overwrite it at once. Other exception types propagate.
                if (ex is System.Runtime.Serialization.SerializationException ||
                    ex is System.IO.EndOfStreamException ||
                    ex is System.IO.IOException)
                {
                    _instance = new GameData();
                    MessagesManager.ShowDialog(string.Empty, XLocalization.Get("errorSavingMessage"));
                    fs.Close();
                    _instance.Save();
                }
                else
                {
                    throw;
                }
            }
        }

        // Restores each carried object's back-reference to the character after deserialization.
        foreach (var carring in _instance._mainCharacter.ClosedOnHuman.AllCarringObjects)
        {
            carring.CarredRPGGameObject.CarredBy = _instance._mainCharacter;
        }

        // Saves written before these fields existed load them as null.
        if (_instance._complitedNonConcumeblePurchases == null)
            _instance._complitedNonConcumeblePurchases = new List<string>();

        if (_instance._rewardsByDates == null)
            _instance._rewardsByDates = new List<GoldRewardByDate>();

        // Folds the two legacy after-story keys into AfterStoryProgress once and deletes them, in
        // memory until the next Save. Each pass lowers the count by 5 and adds the lowered count:
        // current 3 with count 30 gives 3+25+20 = 48. A count of 20 or less adds nothing.
        if (PlayerPrefs.HasKey("afterStoryCurrentBattle") && PlayerPrefs.HasKey("afterStoryCurrentBattlesCount"))
        {
            var current = PlayerPrefs.GetInt("afterStoryCurrentBattle");
            var currentCount = PlayerPrefs.GetInt("afterStoryCurrentBattlesCount");
     
            PlayerPrefs.DeleteKey("afterStoryCurrentBattle");
            PlayerPrefs.DeleteKey("afterStoryCurrentBattlesCount");

            int progress = current;

            while(currentCount > 20)
            {
                currentCount -= 5;
                progress += currentCount;
            }
            // Save only progress transition, cause we may restore progress for plus button.
            if (progress > 0 && progress > _instance._afterStoryProgress)
            {
                _instance._afterStoryProgress = progress;
            }
        }

        // Legacy tutorial key, read once and deleted; only a positive value replaces
        // TutorialProgress.
        if(PlayerPrefs.HasKey("IsTutorialStarted"))
        {
            var current = PlayerPrefs.GetInt("IsTutorialStarted");
            PlayerPrefs.DeleteKey("IsTutorialStarted");
            if(current > 0)
            {
                _instance._tutorialProgress = current;
            }
        }

        return _instance;
    }

    /// <summary>
    /// Replaces the cached state with a new default and immediately overwrites the save file.
    /// </summary>
    public static void Clear()
    {
        _instance = new GameData();
        _instance.Save();
    }

    /// <summary>
    /// Only drops the cache, so unsaved changes are lost and the next GetGameData reloads from
    /// disk.
    /// </summary>
    public static void Unload()
    {
        _instance = null;
    }

    public static Action OnSaved;

    /// <summary>
    /// FileMode.Create truncates any existing file before writing. Serialization and IO errors show
    /// a dialog and are swallowed. OnSaved is raised after the stream closes, including after a
    /// caught error.
    /// </summary>
    public void Save()
    {
        System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        using (Stream fs = new FileStream(Path.Combine(Application.persistentDataPath, _saveFileName), FileMode.Create, FileAccess.Write, FileShare.Read))
        {
            try
            {
                formatter.Serialize(fs, this);
            }
            catch (Exception ex)
            {
                if (ex is System.Runtime.Serialization.SerializationException ||
                    ex is System.IO.EndOfStreamException ||
                    ex is System.IO.IOException)
                {
                    MessagesManager.ShowDialog(string.Empty, XLocalization.Get("errorSavingMessage"));
                }
                else
                {
                    throw;
                }
            }
        }

        if (OnSaved != null)
            OnSaved();
    }

}
