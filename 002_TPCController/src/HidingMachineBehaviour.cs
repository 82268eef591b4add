/*
 * Animator state hooks that find a scene object by meshName on entering the state and ask its
 * HiderInTime to hide after t seconds, and restore it on leaving.
 */
using UnityEngine;

public class HidingMachineBehaviour : StateMachineBehaviour
{
    [SerializeField] float t;
    [SerializeField] string meshName;
    
     public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Debug.Log("OnStateEnter");
        // Find searches the whole scene by name on every entry and returns an active object with
        // that exact name.
        GameObject mesh = GameObject.Find(meshName);
        mesh.GetComponent<HiderInTime>().hide(t);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Debug.Log("OnStateExit");
        GameObject mesh = GameObject.Find(meshName);
        // Restoring also cancels a hide still waiting on its delay.
        mesh.GetComponent<HiderInTime>().restore();
    }

}
