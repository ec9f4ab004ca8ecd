using UnityEngine;

/// <summary>
/// Gives the object it's attached to, an initial velocity
/// of xSpeed and zSpeed
/// </summary>
public class XZMover : MonoBehaviour
{
    public float xSpeed;
    public float zSpeed;
    // Use this for initialization
    void Start()
    {
        // Only the starting velocity is set; later physics forces may change it. Y is always zero.
        GetComponent<Rigidbody>().velocity = new Vector3(
            xSpeed,
            0,
            zSpeed
        );

    }
}
