/*
 * Spawns combat effects from global events: sparks when a hit is blocked, blood sized by damage
 * when one lands, and a trail on each melee weapon as it is created. Blocks spawn at once. Damages
 * are stacked and handled one per Update, never in the frame they arrive. Start subscribes to
 * three events and OnDestroy removes all three.
 */
using System.Collections.Generic;
using TPC_Controller;
using TPC_Controller.DZInteractiveObject;
using UnityEngine;

namespace DZ_TPCEffectSystem
{
    public class EffectsController : MonoBehaviour
    {
        [SerializeField] Transform [] _sparks;
        [SerializeField] Transform[] _blood;
        [SerializeField] Transform trailMeeleWeapon;

        /// <summary>
        /// Set by OnDamage so the frame that receives a damage does not also handle it.
        /// </summary>
        bool _skipNextUpdate;

        Stack<DamageWithReciver> _damagesStack = new Stack<DamageWithReciver>();

        void Start()
        {
            TPCGlobalEventSystem.OnBlock += OnBlock;
            TPCGlobalEventSystem.OnDamage += OnDamage;
            InteractiveObject.OnInteractiveObjectCreated += OnInteractiveObjectCreated;
        }

        private void OnDestroy()
        {
            TPCGlobalEventSystem.OnBlock -= OnBlock;
            TPCGlobalEventSystem.OnDamage -= OnDamage;
            InteractiveObject.OnInteractiveObjectCreated -= OnInteractiveObjectCreated;

            _damagesStack.Clear();
        }

        void Update()
        {
            if(_skipNextUpdate)
            {
                _skipNextUpdate = false;
                return;
            }

            if (_damagesStack.Count == 0)
            {
                return;
            }
            // One damage per frame, newest first because of the stack.
            HandleDamag(_damagesStack.Pop());
        }

        void OnInteractiveObjectCreated(InteractiveObject io)
        {
            // The weapon needs a MeshFilter in its hierarchy, since the trail is placed from that
            // mesh's bounds.
            if (io is MeleeWeapon meele && io.ObjTransform != null)
            {
                Transform trail = Instantiate(trailMeeleWeapon, io.ObjTransform);
                MeshFilter meshFilter = io.ObjTransform.GetComponentInChildren<MeshFilter>();


                Bounds originalBounds = meshFilter.sharedMesh.bounds;
                Vector3 extentsWorld = originalBounds.extents;
                // TransformVector applies the mesh transform's scale and rotation, giving extents
                // in world units. For example, extents (0.05,0.05,0.3) at scale 2 become
                // (0.1,0.1,0.6).
                extentsWorld = meshFilter.transform.TransformVector(extentsWorld);

                Vector3 centerLocal = io.ObjTransform.InverseTransformPoint(meshFilter.transform.TransformPoint(meshFilter.sharedMesh.bounds.center)); //центр меша(в локальных коордмнатах системы координат меша), вычисленный относительно корневого объекта
                // The largest half-extent is taken as the weapon's length along its blade.
                float meeleWeaponeLength = Mathf.Max(Mathf.Max(extentsWorld.x, extentsWorld.y), extentsWorld.z);

                meele.TrailRender = trail.GetComponent<TrailRenderer>();
                // Places the trail on the root's local z axis at the mesh centre's z plus that
                // length, minus half the trail's start width. For example, centre z 0.4, length
                // 0.6 and width 0.2 give z 0.9.
                trail.localPosition = Vector3.forward * (centerLocal.z + meeleWeaponeLength - meele.TrailRender.startWidth / 2);
            }
        }

        void OnDamage(DamageParameters damag, InteractiveObject reciver)
        {
            _skipNextUpdate = true;
            _damagesStack.Push(new DamageWithReciver(damag, reciver));
        }

        void HandleDamag(DamageWithReciver dmagWithReciver)
        {
            DamageParameters damagParam = dmagWithReciver.DamageParam;
            InteractiveObject reciver = dmagWithReciver.Reciver;

            // Chooses the prefab by damage: 5 or more uses _blood[0], 3 to under 5 uses _blood[1],
            // under 3 uses _blood[2]. A damage of 4 picks _blood[1], so _blood needs at least
            // three entries.
            Transform bloodTransform = _blood[0];
            if (damagParam.ValueDamag < 5)
            {
                bloodTransform = _blood[1];
            }
            if (damagParam.ValueDamag < 3)
            {
                bloodTransform = _blood[2];
            }
            Transform blood = Instantiate(bloodTransform, damagParam.Point, Quaternion.AngleAxis(0.0f, -damagParam.Vector));
            // Setting forward overrides the rotation passed to Instantiate and points the effect
            // back against the hit direction.
            blood.forward = -damagParam.Vector;

            Human humanHard = reciver as Human;
            if (humanHard != null && humanHard.Data.AnimatorTPC != null)
            {
                // For a Human with an animator, the blood follows the spine bone while keeping its
                // current world pose.
                blood.SetParent(humanHard.Data.AnimatorTPC.GetBoneTransform(HumanBodyBones.Spine), true);
            }
        }

        void OnBlock(DamageParameters damag, InteractiveObject reciver)
        {

            // A random spark prefab is spawned at the block point and is not parented.
            Instantiate(_sparks[Random.Range(0, _sparks.Length)], damag.Point, new Quaternion());
        }

        struct DamageWithReciver
        {
            DamageParameters _damageParam;
            InteractiveObject _reciver;

            public DamageWithReciver(DamageParameters damageParam, InteractiveObject reciver)
            {
                _damageParam = damageParam;
                _reciver = reciver;
            }

            public DamageParameters DamageParam => _damageParam;
            public InteractiveObject Reciver => _reciver;
        }
    }
}
