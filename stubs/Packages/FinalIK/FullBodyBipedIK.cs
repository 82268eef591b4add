// Stand-in for Final IK's FullBodyBipedIK component and its solver (not the maker's code),
// written from the game's callers: the bone references and root node, kept and re-set by
// SetReferences; an overall IKPositionWeight; one effector per FullBodyBipedEffector with
// position/rotation weights and a goal position (set by InteractionSystem). No IK is solved: the
// bones are not moved.
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
    public enum FullBodyBipedEffector
    {
        LeftHand,
        RightHand,
    }

    // The game only hands the references back to SetReferences, so none of the bones are named here.
    [Serializable]
    public class BipedReferences
    {
    }

    [Serializable]
    public class IKEffector
    {
        public float positionWeight;
        public float rotationWeight;
        public Vector3 position;
    }

    [Serializable]
    public class IKSolverFullBodyBiped
    {
        public Transform rootNode;
        public float IKPositionWeight = 1f;
        public IKEffector[] effectors = new IKEffector[0];

        public IKEffector GetEffector(FullBodyBipedEffector effector)
        {
            int count = Enum.GetValues(typeof(FullBodyBipedEffector)).Length;
            if (effectors == null || effectors.Length < count)
            {
                IKEffector[] grown = new IKEffector[count];
                if (effectors != null)
                {
                    Array.Copy(effectors, grown, effectors.Length);
                }
                effectors = grown;
            }
            int i = (int)effector;
            if (effectors[i] == null)
            {
                effectors[i] = new IKEffector();
            }
            return effectors[i];
        }
    }

    public class FullBodyBipedIK : MonoBehaviour
    {
        public BipedReferences references = new BipedReferences();
        public IKSolverFullBodyBiped solver = new IKSolverFullBodyBiped();

        public void SetReferences(BipedReferences references, Transform rootNode)
        {
            this.references = references;
            solver.rootNode = rootNode;
        }
    }
}
