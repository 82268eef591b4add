/*
 * Creates an instance of the prefab at this object's position as its child each time it is
 * enabled, and destroys that instance when it is disabled.
 */
using UnityEngine;

public class LoadRectPrefubAtPoint : MonoBehaviour
{
    [SerializeField]
    private RectTransform _prefub;
    private Transform _inst;

    private void OnEnable()
    {
        _inst = Instantiate(_prefub, transform.position, transform.rotation, transform);
    }

    private void OnDisable()
    {
        Destroy(_inst.gameObject);
    }
}
