/*
 * Aims the shot spawn point at the mouse each frame and fires while Fire1 is held, at most once
 * per fireRate seconds, playing this object's AudioSource with each shot.
 */
using UnityEngine;

public class GunnerController : MonoBehaviour
{
	public bool restrainAngle;
	public GameObject shot;
	public Transform shotSpawn;
	public float fireRate = 0.25f;

	private float nextFire;
	private Vector3 mousePos;
	private Vector3 objectPos;
	private float angle;

	void Update ()
	{
		mousePos = Input.mousePosition;
		objectPos = Camera.main.WorldToScreenPoint(shotSpawn.position);
		mousePos.x = mousePos.x - objectPos.x;
		mousePos.y = mousePos.y  - objectPos.y;
		// Atan2(x, y) measures from screen-up toward screen-right, so the mouse straight above
		// gives 0 and straight right gives 90, used as a yaw about world y.
		angle = Mathf.Atan2(mousePos.x, mousePos.y) * Mathf.Rad2Deg;
		if (restrainAngle) {
			angle = RestrainAngle (angle);
		}
		shotSpawn.transform.rotation = Quaternion.Euler(new Vector3(0,angle,0));
		if (Input.GetButton ("Fire1") && Time.time > nextFire)
		{
			// With fireRate 0.25, a shot at t = 1.0 blocks further shots until after 1.25.
			nextFire = Time.time + fireRate;
			Instantiate(shot, shotSpawn.position, shotSpawn.rotation);
			gameObject.GetComponent<AudioSource>().Play();
		}
	}

	//only for co-op when second player is there
	public float RestrainAngle(float angle)
	{
		// Angles within 45 of 0 or of 180 are pushed to the nearest band edge, so 20 becomes 45
		// and -170 becomes -135; 45 to 135 and -45 to -135 pass unchanged.
		var restrainedAngle = angle;
		if (angle >= 0 && angle < 45) {
			restrainedAngle = 45;
		} else if (angle > 135 && angle <= 180) {
			restrainedAngle = 135;
		} else if (angle < 0 && angle >= -45) {
			restrainedAngle = -45;
		} else if (angle < -135 && angle >= -180) {
			restrainedAngle = -135;
		} 
		return restrainedAngle;
	}
}
