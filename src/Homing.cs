using System;
using UnityEngine;

public class Homing : MonoBehaviour
{
	public float flyingSpeed;

	private Transform target;
	private float birdTurnSpeed;
	private float randomOffset;

    // Use this for initialization
    void Start()
    {
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if (player != null)
		{
			target = player.transform;
			// Turn speed starts at 360 degrees per second until the first distance check.
			birdTurnSpeed = 360;
			randomOffset = 0;
		}
		else
		{
			Debug.Log ("Cannot find target with tag 'player'");
		}
    }

	// Update is called once per frame
	void Update()
	{
		if (target != null)
		{
			//if bird is too far away lower turn speed and increase randomOffset
			if ((target.position - this.transform.position).magnitude > 50) {
				randomOffset = 100;
				birdTurnSpeed = 90;
			} else {
				// Within 50 units scatter is 5; turn speed stays at its last value unless under 10
				// units.
				randomOffset = 5;
				//if bird is close to player then increase turn speed
				if ((target.position - this.transform.position).magnitude < 10) {
					birdTurnSpeed = 180;
				}
			}
			Vector3 direction =  (target.position - transform.position + UnityEngine.Random.insideUnitSphere * randomOffset);
			direction.Normalize();
			transform.rotation = Quaternion.RotateTowards (transform.rotation, Quaternion.LookRotation (direction), birdTurnSpeed * Time.deltaTime);
			transform.Translate (Vector3.forward * flyingSpeed * Time.deltaTime);
		}
		else
		{
			// With no target, the bird turns toward its own position vector and keeps flying.
			Vector3 direction =  transform.position;
			transform.rotation = Quaternion.RotateTowards (transform.rotation, Quaternion.LookRotation (direction), birdTurnSpeed * Time.deltaTime);
			transform.Translate (Vector3.forward * flyingSpeed * Time.deltaTime);
			return;
		}
	}
}
