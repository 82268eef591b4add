/*
 * Turns damage events into blood paint on the hit character's skinned meshes, and on a melee
 * weapon the attacker holds in the right or both hands. OnDamage pushes the event onto one stack.
 * Each frame, Update runs one step: it paints one pending job, or else pops one damage and expands
 * it into paint jobs on a second stack. Every painted object gets a hit counter in the shared
 * static table and a BloodUVPaintAutoRestore that later clears both.
 */
using System.Collections.Generic;
using UnityEngine;
using TPC_Controller;
using TPC_Controller.DZInteractiveObject;
using iRobi;

namespace DZ_TPCEffectSystem
{
    public class BloodUVPaintController : MonoBehaviour
    {
        [SerializeField] Texture2D[] _decals;
        [SerializeField] Texture2D _restore;

        /// <summary>
        /// Set by OnDamage so that damage is never handled in the frame it arrives.
        /// </summary>
        bool _skipNextUpdate;
        Stack<DamageWithReciver> _damagesStack = new Stack<DamageWithReciver>();
        private Stack<PaintJob> _paintStack = new Stack<PaintJob>();

        /// <summary>
        /// Static, so every controller shares the counts with BloodUVPaintAutoRestore, which
        /// removes entries when it restores an object.
        /// </summary>
        static private Dictionary<GameObject, int> _objectsPaintedCount = new Dictionary<GameObject, int>();
        static public Dictionary<GameObject, int> ObjectsPaintedCount { get => _objectsPaintedCount; }

        void Start()
        {
            TPCGlobalEventSystem.OnDamage += OnDamage;
            // Replaces the table on start so counts left by an earlier controller do not carry
            // over.
            _objectsPaintedCount = new Dictionary<GameObject, int>();

            UVPaint.DecalSize(0.7f);
        }

        private void OnDestroy()
        {
            TPCGlobalEventSystem.OnDamage -= OnDamage;
            _damagesStack.Clear();
        }

        void Update()
        {
            // Pending paint jobs come first, one per frame. A damage that expands into several
            // meshes is painted over several frames before the next damage is popped.
            if (_paintStack.Count > 0)
            {
                PaintObj(_paintStack.Pop());
                return;
            }

            // The flag is cleared only on a frame with no pending paint jobs, so a damage always
            // waits at least one Update.
            if (_skipNextUpdate)
            {
                _skipNextUpdate = false;
                return;
            }

            if (_damagesStack.Count == 0)
            {
                return;
            }
            // The stack is last in, first out, so the newest damage is handled first.
            HandleDamag(_damagesStack.Pop());
        }

        void OnDamage(DamageParameters damag, InteractiveObject reciver)
        {
            _skipNextUpdate = true;

            _damagesStack.Push(new DamageWithReciver(damag, reciver));
        }

        private void HandleDamag(DamageWithReciver dmagWithReciver)
        {
            DamageParameters damagParam = dmagWithReciver.DamageParam;
            InteractiveObject reciver = dmagWithReciver.Reciver;
            // Queues one job per skinned mesh under the receiver, starting one Vector length
            // before the hit point and aimed along Vector. For example, Point (0,1,0) with Vector
            // (0,0,1) starts at (0,1,-1).
            SkinnedMeshRenderer[] skinnedMeshRenderes = reciver.ObjTransform.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (SkinnedMeshRenderer skinnedMeshRender in skinnedMeshRenderes)
            {
                _paintStack.Push(new PaintJob(skinnedMeshRender.gameObject, damagParam.Vector, damagParam.Point - damagParam.Vector));
            }

            // The attacker's weapon is painted too. It gets a job aimed back against the hit
            // direction from the weapon's own position, but only for a HoldInteraction whose held
            // object is a MeleeWeapon taken in both hands or the right hand.
            foreach (Interaction interaction in damagParam.Source.ActiveInteractions)
            {
                HoldInteraction holdInt = interaction as HoldInteraction;
                MeleeWeapon meleeWeapon = interaction.SubmessiveObject as MeleeWeapon;
                if (holdInt != null && meleeWeapon != null)
                {
                    if(holdInt.TakingType == TakingTypes.inBothHands || holdInt.TakingType == TakingTypes.inRightHand)
                    {
                        _paintStack.Push(new PaintJob(meleeWeapon.ObjTransform.gameObject,-damagParam.Vector, meleeWeapon.ObjTransform.position));
                    }
                }
            }
        }


        void PaintObj(PaintJob job)
        {
            GameObject gObject = job.GObject;
            Vector3 vector = job.Vector;
            Vector3 pointOfIntersection = job.Position;

            if (gObject == null)
            {
                return;
            }
            // Counts every paint request, including those past the limit below.
            if (ObjectsPaintedCount.ContainsKey(gObject))
            {
                ObjectsPaintedCount[gObject]++;
            }
            else
            {
                ObjectsPaintedCount.Add(gObject, 1);
            }
            // Only counts 1 to 4 draw a decal. From the fifth hit on, an object only has its
            // restore timer refreshed, until the restorer removes its entry.
            if (ObjectsPaintedCount[gObject] < 5)
            {
                // Jitters the aim by up to 0.1 on each axis so repeated hits on one object land at
                // slightly different angles.
                UVPaint.Create(gObject, pointOfIntersection, Quaternion.LookRotation(vector + new Vector3(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f))), _decals[Random.Range(0, _decals.Length)]);

            }
            // Keeps one restorer per object: the first hit adds it, and each later hit sets its
            // index to 0 so the countdown starts over.
            BloodUVPaintAutoRestore existingRestore = gObject.GetComponent<BloodUVPaintAutoRestore>();
            if (existingRestore == null)
            {
                gObject.AddComponent<BloodUVPaintAutoRestore>()._restore = _restore;
            }
            else
            {
                existingRestore.index = 0;
            }
        }

        /// <summary>
        /// Pairs a damage with its receiver so both can wait together on one stack.
        /// </summary>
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

        /// <summary>
        /// One pending paint: target object, aim direction and start point.
        /// </summary>
        struct PaintJob
        {
            GameObject _gObject;
            Vector3 _vector;
            Vector3 _position;

            public PaintJob(GameObject gObject, Vector3 vector, Vector3 position)
            {
                _gObject = gObject;
                _vector = vector;
                _position = position;
            }

            public GameObject GObject => _gObject;
            public Vector3 Vector => _vector;
            public Vector3 Position => _position;
        }
    }
}
