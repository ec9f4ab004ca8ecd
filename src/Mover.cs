using UnityEngine;

public class Mover : MonoBehaviour
{
	public float speed;

    // Use this for initialization
    void Start ()
	{
		// Velocity is set once at spawn; nothing here changes it later.
		GetComponent<Rigidbody>().velocity = transform.forward * speed;
	}
}
