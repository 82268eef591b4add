/*
 * Raises the cage: two seconds after Start it moves up 0.05 units every 0.05 seconds until it is
 * more than 3 units above its start, about 60 steps.
 */
using UnityEngine;

public class cageOpening : MonoBehaviour
{
    private Vector3 _startPos;
    
    private const float _delay = 2;
    private const float _speed = 0.05f;
    // Start is called before the first frame update
    void Start()
    {
        _startPos = transform.position;
        InvokeRepeating("OpeningCage", _delay, _speed);
    }

    void OpeningCage()
    {
            transform.position += Vector3.up * _speed;
            if (transform.position.y - _startPos.y > 3)
            {
                CancelInvoke("OpeningCage");
            }
    }
}
