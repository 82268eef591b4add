/*
 * A shared asset that lists skinned meshes for bodies, hair and clothes, and transforms for
 * one-handed weapons, two-handed weapons and shields. It is reached through a lazily created
 * static instance.
 */
using UnityEngine;

namespace TPC_Controller
{
    public class TPCComponentsAsset : ScriptableObject
    {
        private static TPCComponentsAsset _instance = null;

        public static TPCComponentsAsset Instance
        {
            get
            {
                // First access loads an asset named after the class from a Resources folder. If
                // none exists, an empty in-memory instance is created, so callers still get an
                // instance without the asset.
                if(_instance == null)
                {
                    _instance = Resources.Load<TPCComponentsAsset>(nameof(TPCComponentsAsset));
                    if (_instance == null)
                        _instance = ScriptableObject.CreateInstance<TPCComponentsAsset>();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Arrays start empty rather than null, so the getters return empty arrays when nothing is
        /// assigned.
        /// </summary>
        [SerializeField]
        private SkinnedMeshRenderer[] _bodys = new SkinnedMeshRenderer[] { };
        [SerializeField]
        private SkinnedMeshRenderer[] _hairs = new SkinnedMeshRenderer[] { };
        [SerializeField]
        private SkinnedMeshRenderer[] _clothes = new SkinnedMeshRenderer[] { };
        [SerializeField]
        private Transform[] _oneHandMeeleWeapons = new Transform[] { };
        [SerializeField]
        private Transform[] _twoHandMeeleWeapons = new Transform[] { };
        [SerializeField]
        private Transform[] _shields = new Transform[] { };

        /// <summary>
        /// The getters return the arrays themselves, so a caller that changes an element changes
        /// the shared asset's data.
        /// </summary>
        public SkinnedMeshRenderer[] Bodys => _bodys;
        public SkinnedMeshRenderer[] Hairs => _hairs;
        public SkinnedMeshRenderer[] Clothes => _clothes;
        public Transform[] OneHandMeeleWeapons => _oneHandMeeleWeapons;
        public Transform[] TwoHandMeeleWeapons => _twoHandMeeleWeapons;
        public Transform[] Shields => _shields;
    }
}
