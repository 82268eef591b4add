using UnityEngine;

namespace BattleGenerator
{
    public class StartTournamentButton : MonoBehaviour {

        // Use this for initialization
        void Start () {
	
        }

        public void OnClick(){
            GGBoosters.BoostersWindow.Show(() =>
            {
                var currentBattle = TournamentAdapterStatic.GetCurrentBattle();
                currentBattle.Start(false);
            }, null);
        }

        // Update is called once per frame
        void Update () {
	
        }
    }
}
