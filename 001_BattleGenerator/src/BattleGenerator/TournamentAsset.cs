/*
 * Holds the story battles, the after-story reward step and the after-story battles, loaded from
 * Resources and optionally replaced from Unity RemoteSettings. Each BattleParameters entry can be
 * read from or written to a pipe-separated string, and starts either a deathmatch or a team match
 * through StaticBattleGenerator. Instance is lazy: the first access loads the asset, subscribes to
 * remote updates and applies cached remote data at once, falling back to an empty instance. A
 * remote update swaps in a whole new instance.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace BattleGenerator
{
    public class TournamentAsset : ScriptableObject {
        
        static TournamentAsset _instance = null;
        /// <summary>
        /// The body runs only while _instance is null, so the Updated subscription is made on the
        /// first access.
        /// </summary>
        public static TournamentAsset Instance{
            get{
                if (_instance == null){
                    _instance = Resources.Load<TournamentAsset>("TournamentAsset");
                    RemoteSettings.Updated += HandleRemoteUpdate;
                    HandleRemoteUpdate();
                    if (_instance == null){
                        _instance = ScriptableObject.CreateInstance<TournamentAsset>();
                    }
                }
                return _instance;
            }
        }

        static void HandleRemoteUpdate(){
            // Remote data applies only when its version is not above the local
            // RemoteSettingsVersion. A missing key reads as int.MaxValue and so skips the update
            // unless the local value equals it.
            int ver = RemoteSettings.GetInt("remoteSettingsVersion", int.MaxValue);
            if (ver > DZ_RPG_Engine.RPGObjectsAsset.RemoteSettingsVersion) return;
            // Without battleCount the current asset stays as it is.
            if (!RemoteSettings.HasKey("battleCount")) return;
            int len = RemoteSettings.GetInt("battleCount", 0);
            var newOne = CreateInstance<TournamentAsset>();
            newOne._battles = new BattleParameters[len];
            // Reads the keys battle0 to battle(len − 1); the position also names each entry's
            // history text key.
            for (int i = 0; i < len; i++){
                string serialized = RemoteSettings.GetString("battle" + i);
                newOne._battles[i] = new BattleParameters(serialized, i);
            }
            // The fallback is the new object's own default of 40, not the current instance's
            // value.
            newOne._afterStoryRewardDelta = RemoteSettings.GetInt("afterStoryRewardDelta", newOne._afterStoryRewardDelta);

            // After-story entries are copied by reference, so both instances share the same
            // BattleParameters objects.
            newOne._battlesAfterStory = new BattleParameters[_instance._battlesAfterStory.Length];
            for (int i = 0; i < _instance._battlesAfterStory.Length; i++){
                newOne._battlesAfterStory[i] = _instance._battlesAfterStory[i];
            }

            // Code holding the old instance keeps the old battle arrays.
            _instance = newOne;
        }

        [SerializeField]
        private BattleParameters[] _battles = new BattleParameters[0];

        [SerializeField]
        private int _afterStoryRewardDelta = 40;

        [SerializeField]
        private BattleParameters[] _battlesAfterStory = new BattleParameters[0];

        [System.Serializable]
        public class BattleParameters
        {
            [SerializeField]
            private Sprite _icon;
            [SerializeField]
            private int _goldReward = 50;
            [SerializeField]
            private int _arenaNum = 1;
            [SerializeField]
            private int[] _allies = new int[0];
            /// <summary>
            /// Both enemy lists default to one entry, and only a DM list longer than one selects
            /// deathmatch, so the default is a team match.
            /// </summary>
            [SerializeField]
            private int[] _enemiesCmd = new int[1];
            [SerializeField]
            private int[] _enemiesDM = new int[1];
            [SerializeField]
            private string _hystory = string.Empty;
            [SerializeField]
            private string _name = string.Empty;


            /// <summary>
            /// Expects gold|arena|allies|enemiesDM|enemiesCmd with colon-separated ids:
            /// "120|2|3:4||7:8" gives gold 120, arena 2, allies [3,4], no DM enemies and team
            /// enemies [7,8]. Fewer than five parts, or a part that is not a number, makes the
            /// parse throw.
            /// </summary>
            public BattleParameters(string serialized, int num)
            {
                string[] parts = serialized.Split('|');
                _goldReward = int.Parse(parts[0]);
                _arenaNum = int.Parse(parts[1]);
                _allies = ParseArray(parts[2]);
                _enemiesDM = ParseArray(parts[3]);
                _enemiesCmd = ParseArray(parts[4]);

                // Icon and name keys use the two-digit arena number (arena 2 → "icon02",
                // "arenaName02"); the history key uses the entry's position instead.
                _icon = Resources.Load<Sprite>("icon" + _arenaNum.ToString("D2"));
                _hystory = "arena_description_" + num.ToString("D2");
                _name = "arenaName" + _arenaNum.ToString("D2");
            }

            /// <summary>
            /// Writes the fields in the same order the constructor reads them; icon, name and
            /// history are not stored and are rebuilt from the arena number and position.
            /// </summary>
            public string Serialize(){
                return _goldReward + "|" + _arenaNum + "|" + SerializeArray(_allies) + "|" + SerializeArray(_enemiesDM) + "|" + SerializeArray(_enemiesCmd);
            }

            static string SerializeArray(System.Collections.Generic.IEnumerable<int> array){
                return string.Join(":", array.Select(i => i.ToString()).ToArray());
            }

            static int[] ParseArray(string serializedArray){
                // An empty segment means no ids; otherwise "5" gives [5] and "3:4" gives [3, 4].
                if (serializedArray == string.Empty) return new int[]{};
                return serializedArray.Split(':').Select(int.Parse).ToArray();
            }

            public int GoldReward
            {
                get
                {
                    return _goldReward;
                }
                set
                {
                    _goldReward = value;
                }
            }

            public int ArenaNum
            {
                get
                {
                    return _arenaNum;
                }
            }

            public int[] Allies
            {
                get
                {
                    return _allies;
                }
            }

            public int[] AnemiesCmd
            {
                get
                {
                    return _enemiesCmd;
                }
            }

            public int[] EnemiesDM
            {
                get
                {
                    return _enemiesDM;
                }
            }

            /// <summary>
            /// Lists NPC ids only, without the main character: the DM ids in deathmatch, otherwise
            /// the allies followed by the team enemies.
            /// </summary>
            public int[] AllCharacters
            {
                get
                {
                    System.Collections.Generic.List<int> all = new System.Collections.Generic.List<int>();
                    if (_enemiesDM.Length > 1)
                    {
                        foreach (var item in _enemiesDM)
                        {
                            all.Add(item);
                        }
                    }
                    else
                    {
                        foreach (var item in _allies)
                        {
                            all.Add(item);
                        }
                        foreach (var item in _enemiesCmd)
                        {
                            all.Add(item);
                        }
                    }

                    return all.ToArray();
                }
            }

            public Sprite Icon
            {
                get
                {
                    return _icon;
                }
            }

            public string Hystory
            {
                get
                {
                    return _hystory;
                }
            }

            public string Name
            {
                get
                {
                    return _name;
                }
            }

            /// <summary>
            /// Deathmatch puts the main character at slot 0 and one NPC per DM id after it. A team
            /// match builds team 0 from the main character plus the allies, and team 1 from the
            /// team enemies. GoldReward is read at this moment, so an after-story reward written by
            /// GetCurrentBattle applies only when that call comes first.
            /// </summary>
            public void Start(bool restarted = false)
            {
                if (_enemiesDM.Length > 1)
                {
                    var all = new DZ_RPG_Engine.HumanCharacter[_enemiesDM.Length + 1];
                    all[0] = GameData.GetGameData().MainCharacter;

                    for (int i = 1; i < all.Length; i++)
                    {
                        all[i] = DZ_RPG_Engine.RPGObjectsAsset.Instance.Npcs[_enemiesDM[i - 1]].GetHuman(2);
                    }

                    var battle = new BattleSPDeathMatch(_arenaNum, new BattleResultHandler(0, _goldReward, 1, 1, restarted), all);
                    StaticBattleGenerator.Start(battle);
                }
                else
                {
                    var all = new DZ_RPG_Engine.HumanCharacter[2][];
                    all[0] = new DZ_RPG_Engine.HumanCharacter[_allies.Length + 1];
                    all[0][0] = GameData.GetGameData().MainCharacter;

                    for (int i = 0; i < _allies.Length; i++)
                    {
                        all[0][i + 1] = DZ_RPG_Engine.RPGObjectsAsset.Instance.Npcs[_allies[i]].GetHuman(-1);
                    }

                    all[1] = new DZ_RPG_Engine.HumanCharacter[_enemiesCmd.Length];
                    for (int i = 0; i < _enemiesCmd.Length; i++)
                    {
                        all[1][i] = DZ_RPG_Engine.RPGObjectsAsset.Instance.Npcs[_enemiesCmd[i]].GetHuman(2);
                    }

                    var battle = new BattleSPCommandMatch(_arenaNum, new BattleResultHandler(0, _goldReward, 1, 1, restarted), all);
                    StaticBattleGenerator.Start(battle);
                }
            }

            
        }

        public BattleParameters[] AllBattles{
            get{
                return _battles;
            }
        }

        public int AfterStoryRewardDelta{
            get{
                return _afterStoryRewardDelta;
            }
        }

        public BattleParameters[] BattlesAfterStory{
            get{
                return _battlesAfterStory;
            }
        }
    }
}
