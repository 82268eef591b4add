using System.Collections.Generic;
using UnityEngine;

namespace TPC_Controller
{
    /// <summary>
    /// Builds characters from the renderers TPCComponentsAsset lists. A body renderer lives in the
    /// character prefab it belongs to (skeleton, ragdoll, Animator, TPCController). Hair and cloth
    /// renderers are copied onto a character's skeleton, their bones matched by name.
    /// </summary>
    public static class CharacterBuilderStatic
    {
        private const string HairName = "Hair";
        private const string ClothName = "Cloth";

        /// <summary>
        /// Instantiates the prefab that owns body and returns the new root. Hair and cloth may be
        /// null; they go on the object that holds the Animator.
        /// </summary>
        public static Transform Creat(SkinnedMeshRenderer body, SkinnedMeshRenderer hair, SkinnedMeshRenderer cloth)
        {
            Transform character = Object.Instantiate(body.transform.root.gameObject).transform;

            Animator animator = character.GetComponentInChildren<Animator>();
            Transform skeletonOwner = animator != null ? animator.transform : character;
            if (hair != null)
                Wear(skeletonOwner, hair, HairName);
            if (cloth != null)
                DressCloth(skeletonOwner, cloth);

            return character;
        }

        /// <summary>
        /// Puts a copy of cloth on the character's skeleton, replacing the cloth worn before. With
        /// no cloth the worn one is taken off.
        /// </summary>
        public static void DressCloth(Transform character, SkinnedMeshRenderer cloth = null)
        {
            if (cloth == null)
            {
                TakeOff(character, ClothName);
                return;
            }
            Wear(character, cloth, ClothName);
        }

        /// <summary>
        /// Gives target the mesh of newBody. With rebindBones the mesh is bound to target's skeleton
        /// by bone names (for a body from another rig); without it target keeps its bones (same rig).
        /// </summary>
        public static void ReplaceBodyMesh(SkinnedMeshRenderer target, SkinnedMeshRenderer newBody, bool rebindBones)
        {
            target.sharedMesh = newBody.sharedMesh;
            if (rebindBones)
            {
                Transform skeleton = target.transform.parent != null ? target.transform.parent : target.transform;
                Rebind(target, newBody, BonesByName(skeleton));
            }
        }

        private static void Wear(Transform character, SkinnedMeshRenderer source, string pieceName)
        {
            TakeOff(character, pieceName);
            Dictionary<string, Transform> bones = BonesByName(character);

            SkinnedMeshRenderer piece = Object.Instantiate(source, character);
            piece.gameObject.name = pieceName;
            piece.transform.localPosition = Vector3.zero;
            piece.transform.localRotation = Quaternion.identity;
            Rebind(piece, source, bones);
        }

        /// <summary>
        /// Destroys every worn piece of that name, also one put on earlier in the same frame.
        /// </summary>
        private static void TakeOff(Transform character, string pieceName)
        {
            foreach (Transform child in character)
            {
                if (child.name == pieceName)
                    Object.Destroy(child.gameObject);
            }
        }

        private static Dictionary<string, Transform> BonesByName(Transform skeleton)
        {
            Dictionary<string, Transform> bones = new Dictionary<string, Transform>();
            foreach (Transform bone in skeleton.GetComponentsInChildren<Transform>(true))
            {
                if (!bones.ContainsKey(bone.name))
                    bones.Add(bone.name, bone);
            }
            return bones;
        }

        /// <summary>
        /// Bones of source that the skeleton lacks stay null.
        /// </summary>
        private static void Rebind(SkinnedMeshRenderer target, SkinnedMeshRenderer source, Dictionary<string, Transform> skeleton)
        {
            Transform[] sourceBones = source.bones;
            Transform[] bones = new Transform[sourceBones.Length];
            Transform bone;
            for (int i = 0; i < sourceBones.Length; i++)
            {
                if (sourceBones[i] != null && skeleton.TryGetValue(sourceBones[i].name, out bone))
                    bones[i] = bone;
            }
            target.bones = bones;

            if (source.rootBone != null && skeleton.TryGetValue(source.rootBone.name, out bone))
                target.rootBone = bone;
        }
    }
}
