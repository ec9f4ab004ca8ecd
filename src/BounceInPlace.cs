using UnityEngine;

public class BounceInPlace: MonoBehaviour
{
	public float zSpeed;
	public float variance;
	private float startingZ;

	void Start(){
		startingZ = gameObject.transform.position.z;
	}

	void Update()
	{
		// Speed flips once the object passes either edge of the band while still heading outward,
		// giving a back-and-forth around the start.
		if ((gameObject.transform.position.z >= (startingZ + variance) && zSpeed > 0) || (gameObject.transform.position.z <= (startingZ - variance) && zSpeed < 0)) {
			zSpeed = zSpeed * -1f;
		}

		// Velocity is rewritten every frame, so only z ever moves.
		GetComponent<Rigidbody> ().velocity = new Vector3 (0, 0, zSpeed);
    }

}
