/*
 * Finds the first player-controlled human at scene start, or destroys itself if there is none. It
 * moves that character to _playerPosition, removes its user-input components and stops its
 * left-hand interaction. After 0.5 s it sets the character walking forward at axis 0.5, and after
 * 1.5 s it sets the Animator's AnimationNum to 70.
 */
using UnityEngine;
using RootMotion.FinalIK;
using AdapterRPGtoTPC;
using DZ_RPG_Engine;
using TPC_Controller;
using TPC_Controller.DZInteractiveObject;

/// <summary>
/// Ставит героя на позицию финальной кат-сцены, отключает ему управление и запускает движение вперёд и анимацию.
/// </summary>
public class FinalCutsceneController : MonoBehaviour
{
    [SerializeField]
    private Transform _playerPosition;


    private Transform _player;

    private void Start()
    {
        foreach (RPGGameObject item in RPGGOTransformsManager.GetAllRPG())
        {
            HumanCharacter human = item as HumanCharacter;

            if (human != null)
            {
                if(human.ControlledByPlayer)
                {
                    Init(RPGGOTransformsManager.GetTransform(human));
                    return;
                }
            }
        }
        Destroy(gameObject);           
    }

    private void Update()
    {
    }

    private void Init(Transform player)
    {
        _player = player;

        _player.position = _playerPosition.position;
        _player.rotation = _playerPosition.rotation;

        Destroy(_player.GetComponent<UserController>());
        Destroy(_player.GetComponent<UserCharacterAdapter>());
        _player.GetComponent<RootMotion.FinalIK.InteractionSystem>().StopInteraction(FullBodyBipedEffector.LeftHand);

        // Both delayed calls are found by name and run after Init returns, so renaming SetMove or
        // AnimSet stops them.
        Invoke("SetMove", .5f);
        Invoke("AnimSet", 1.5f);
    }

    private void SetMove()
    {
        Human human = InteractiveObject.Get(_player) as Human;
        // Without a Move action, forward motion is skipped, but AnimSet still sets the animation.
        if(human.Actions.Moving.Move != null)
        {
            human.Actions.Moving.Move.ForwardAxis = .5f;
            human.Actions.Moving.Move.TurnAxis = 0;
            human.Actions.Moving.Move.StrafeAxis = 0;
        }
    }

    private void AnimSet()
    {
        _player.GetComponent<Animator>().SetInteger("AnimationNum", 70);
    }
}
