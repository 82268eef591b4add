using UnityEngine;

public class WeaponHide : MonoBehaviour
{
    [SerializeField]
    Animator animator;
    [SerializeField]
    string tag;
    SkinnedMeshRenderer renderer;
    public bool turned = true;

    // Start is called before the first frame update
    void Start()
    {
        renderer = GetComponent<SkinnedMeshRenderer>();
    }

    public bool isPlayingAnim(string s)
    {
        // Checks only the base layer, by state name.
        return animator.GetCurrentAnimatorStateInfo(0).IsName(s);
    }

    // Update is called once per frame
    void Update()
    {
        if (!turned) return;
        // The renderer shows only while the base-layer state carries the configured tag. While
        // turned is false, the renderer is left as it is.
        if (animator.GetCurrentAnimatorStateInfo(0).IsTag(tag))
        {
            renderer.enabled = true;
        }
        else
        {
            renderer.enabled = false;
        }
    }
}
