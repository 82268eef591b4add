/*
 * Rerolls the after-story battle index whenever this object wakes.
 */
using UnityEngine;

namespace BattleGenerator
{
    public class TournamentAfterStoryIndexRandomizer : MonoBehaviour {
        // Use this for initialization
        void Awake ()
        {
            TournamentAdapterStatic.RandomizeIndexAfterStory();
        }
    }
}
