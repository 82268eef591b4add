/*
 * Destroys its own object half a second after Start. As it goes, the FullBodyBipedIK under the
 * same root re-applies its current references and root node, setting the solver up again.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using RootMotion.FinalIK;

namespace TPC_Controller
{
    public class CharacterFBBIKReinitiator : MonoBehaviour
    {
        void Start()
        {
            Destroy(gameObject, 0.5f);
        }

        // Update is called once per frame
        void Update()
        {

        }

        void OnDestroy()
        {
            FullBodyBipedIK fbbik = transform.root.GetComponentInChildren<FullBodyBipedIK>();
            if (fbbik == null) return;
            fbbik.SetReferences(fbbik.references, fbbik.solver.rootNode);
        }
    }
}
