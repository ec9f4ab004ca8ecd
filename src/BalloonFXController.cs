/*
 * Spawns the explosion prefab at this object's current position and rotation whenever explode is
 * called.
 */
using UnityEngine;

public class BalloonFXController : MonoBehaviour
{
	public GameObject balloonExplosion;

	public void explode() {
		Instantiate (balloonExplosion, transform.position, transform.rotation);
	}
}
