using UnityEngine;

/// <summary>
/// Sits on the armory camera and puts it at one of two points: the start view, or the view of the
/// character while the stats card is open.
/// </summary>
public class ArmoryMenuCameraController : MonoBehaviour
{
    [SerializeField]
    private Transform _startPoint;
    [SerializeField]
    private Transform _charStatPoint;

    private static ArmoryMenuCameraController _instance;

    /// <summary>
    /// Found in the scene on first use, so a card enabled before this object's Awake still gets it.
    /// </summary>
    public static ArmoryMenuCameraController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<ArmoryMenuCameraController>();
            }
            return _instance;
        }
    }

    private void Awake()
    {
        _instance = this;
    }

    public void OnCharStatMenu()
    {
        MoveTo(_charStatPoint);
    }

    public void OnStartCamera()
    {
        MoveTo(_startPoint);
    }

    private void MoveTo(Transform point)
    {
        transform.position = point.position;
        transform.rotation = point.rotation;
    }
}
