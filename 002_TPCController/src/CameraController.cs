/*
 * Makes the camera follow the player on the X and Z axes only, toward the player's position plus
 * an offset, never changing its height.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public float offsetX = -5;
    public float offsetZ;
    public float maximumDistance = 2f;
    public float playerVelocity = 10;
    public GameObject player;

    float movementX;
    float movementZ;

    // Update is called once per frame
    void Update()
    {
        // Speed is proportional to the gap, so the camera eases in: a gap of 4 with
        // maximumDistance 2 and playerVelocity 10 moves 20 units per second.
        movementX = (player.transform.position.x + offsetX - transform.position.x) / maximumDistance;
        movementZ = (player.transform.position.z + offsetZ - transform.position.z) / maximumDistance;
        transform.position += new Vector3(movementX * playerVelocity * Time.deltaTime, 0, movementZ * playerVelocity * Time.deltaTime);
    }
}
