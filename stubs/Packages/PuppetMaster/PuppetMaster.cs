// Stand-in for the PuppetMaster component of RootMotion's PuppetMaster asset (not the maker's
// code), written from the game's callers: the ragdoll's state, set to Dead when the character
// falls and back to Alive when it stands. No ragdoll physics is simulated.
using UnityEngine;

namespace RootMotion.Dynamics
{
    public class PuppetMaster : MonoBehaviour
    {
        public enum State
        {
            Alive,
            Dead,
        }

        public State state;
    }
}
