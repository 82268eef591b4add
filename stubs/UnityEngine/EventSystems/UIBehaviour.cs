// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour (not Unity's code): the MonoBehaviour base of the UI components.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}
