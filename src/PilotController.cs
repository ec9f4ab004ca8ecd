/*
 * Moves the player's rigidbody on the x-z plane inside a Boundary, and while problemState is true
 * switches to a forced descent. Normal play uses either direct axis input or W/A/D acceleration
 * with deceleration. On entering the problem state, the drop speed is computed once so that
 * reaching zMin takes dropDownTime seconds. A LastEffort coroutine then watches for W, D, S and A
 * released in order, and each completed cycle scales the drop by reduceSpeedFactor for
 * cycleEffectTime seconds. Reaching z = -6 destroys the balloon and ends the game.
 */
using UnityEngine;
using System.Collections;
using System;

//if problem isn't solved it makes the balloon move towards ground to cause a crash

[Serializable]
public class Boundary
{
	/// <summary>
	/// Clamp limits for x and z; y is pinned to 0 on every step.
	/// </summary>
	public float xMin, xMax, zMin, zMax;
}

public class PilotController : MonoBehaviour
{
	public Boundary boundary;


	//movement
	public float maxVerSpeed = 5;
	/// <summary>
	/// Accelerations and decelerations are per second, multiplied by Time.deltaTime, which in
	/// FixedUpdate is the fixed step.
	/// </summary>
	public float verAcc = 1;
	public float verDec = 5;
	public float maxHorSpeed = 3;
	public float horAcc = 1;
	public float horDec = 5;
	/// <summary>
	/// When true, FixedUpdate sets velocity straight from the input axes and skips the acceleration
	/// model.
	/// </summary>
	public bool simpleControls = false;

	private GameController gameController;

	//effects
	public GameObject balloonExplosion;

	private float currVerSpeed;
	private float currHorSpeed;
	public bool problemState;

	private float dropDownHeight;
	/// <summary>
	/// Seconds the forced descent takes from its start height to zMin; Start multiplies it by 1.5
	/// in single-player.
	/// </summary>
	public float dropDownTime = 60;
	private bool dropCalculated;
	/// <summary>
	/// Set by LastEffort when a key cycle finishes; FixedUpdate consumes it to restart the slowdown
	/// window.
	/// </summary>
	private bool cycleComplete;
	public float cycleEffectTime = 1.0f;
	public float reduceSpeedFactor = 0.5f;
	private float startTime;
	private float dropDownSpeed;
	//this is for "last effort" control when balloon is dropping. Press these keys in this order to slow the drop.
	//this mechanic adds a fighting chance against dropping but only slows it down.
	private KeyCode[] lastEffortCycle = new KeyCode[]{ KeyCode.W, KeyCode.D, KeyCode.S, KeyCode.A };

	void Start ()
	{
		findGameController ();
		if (!gameController.coop) {
			// Single-player gets a 50% longer descent: the default 60 s becomes 90 s, so the
			// balloon falls more slowly.
			dropDownTime *= 1.5f;
		}
	}

	void FixedUpdate ()
	{
		if (!problemState) {
			if (dropCalculated) {
				// Clearing the flag makes the next problem recompute the drop from the height at
				// that moment.
				dropCalculated = false;
				// The last problem's key listener ends with it.
				StopAllCoroutines ();
			}
			if (simpleControls) {
				float horMove = Input.GetAxis ("Horizontal");
				float verMove = Input.GetAxis ("Vertical");
				Vector3 movement = new Vector3 (horMove, 0.0f, verMove);

				// Both axes scale by maxVerSpeed here; maxHorSpeed plays no part in this mode.
				GetComponent<Rigidbody>().velocity = movement * maxVerSpeed;

				GetComponent<Rigidbody> ().position = new Vector3 (
					Mathf.Clamp (GetComponent<Rigidbody> ().position.x, boundary.xMin, boundary.xMax), 
					0.0f,
					Mathf.Clamp (GetComponent<Rigidbody> ().position.z, boundary.zMin, boundary.zMax)
				);
				// Returning skips the shared velocity write and the z = -6 check at the end.
				return;
			}

			//vertical axis
			if (Input.GetKey (KeyCode.W) && currVerSpeed < maxVerSpeed) {
				// Holding W accelerates toward maxVerSpeed; the limit is checked before adding, so
				// one step can overshoot slightly.
				currVerSpeed += verAcc * Time.deltaTime;
			} else if (currVerSpeed > verDec * Time.deltaTime) {
				currVerSpeed -= verDec * Time.deltaTime;
			} else {
				// Once speed falls below one deceleration step it snaps to -0.5, a slow constant
				// sink, rather than 0.
				currVerSpeed = -0.5f;
			}

			//horizontal axis
			if (Input.GetKey (KeyCode.A) && currHorSpeed > -maxHorSpeed) {
				currHorSpeed -= horAcc * Time.deltaTime;
			} else if (Input.GetKey (KeyCode.D) && currHorSpeed < maxHorSpeed) {
				// A takes priority over D when both are held.
				currHorSpeed += horAcc * Time.deltaTime;
			} else if (currHorSpeed > horDec * Time.deltaTime) {
				currHorSpeed -= horDec * Time.deltaTime;
			} else if (currHorSpeed < -horDec * Time.deltaTime) {
				currHorSpeed += horDec * Time.deltaTime;
			} else {
				// Speeds within one deceleration step of zero snap to 0 instead of overshooting
				// past it.
				currHorSpeed = 0.0f;
			}
		} else {
			if (!dropCalculated) {
				// Example: z = 4 and zMin = -6 give height 10; with dropDownTime 90 the speed is
				// -10/90, about -0.11 per second.
				dropDownHeight = GetComponent<Rigidbody> ().position.z - boundary.zMin;
				dropDownSpeed = -(dropDownHeight / dropDownTime);
				currVerSpeed = dropDownSpeed;
				currHorSpeed = 0f;
				dropCalculated = true;

                Debug.Log("Drop from height: " + dropDownHeight + "\ndDrop speed: " + currVerSpeed);

				// Started once per problem; StopAllCoroutines above ends it when problemState
				// clears.
				StartCoroutine (LastEffort ());
			}

			if (cycleComplete) {
				// Each completed cycle opens a window of cycleEffectTime seconds measured from
				// this step.
				startTime = Time.time;
				cycleComplete = false;
			}

			if (Time.time - startTime < cycleEffectTime) {
				// With the default factor 0.5, a speed of -0.11 becomes about -0.056 for the
				// window.
				currVerSpeed = reduceSpeedFactor * dropDownSpeed;
			} else {
				currVerSpeed = dropDownSpeed;
			}
		}

		// currVerSpeed drives world z, so the "vertical" speeds move the balloon along z.
		GetComponent<Rigidbody>().velocity = new Vector3(currHorSpeed, 0, currVerSpeed);
		GetComponent<Rigidbody>().position = new Vector3
		(
			Mathf.Clamp (GetComponent<Rigidbody>().position.x, boundary.xMin, boundary.xMax), 
			0, 
			Mathf.Clamp (GetComponent<Rigidbody>().position.z, boundary.zMin, boundary.zMax)
		);
		// Exact float equality: it holds once the clamp has pinned z to a zMin of -6. Destroy is
		// deferred, so GameOver and the explosion still see this transform.
		if (GetComponent<Rigidbody> ().position.z == -6) {
			Destroy (gameObject);
			gameController.GameOver ();
			Instantiate (balloonExplosion, transform.position, transform.rotation);
		}
	}

	public IEnumerator LastEffort () {
		//set current key to first in sequence
		int i = 0;
		// i advances on each awaited release; with four keys, the fourth release sets
		// cycleComplete and i wraps back to 0.
		int cycleLength = lastEffortCycle.Length;
		KeyCode currKey = lastEffortCycle [i];
		// problemState is read only after each awaited key, so after the problem clears the loop
		// keeps waiting until StopAllCoroutines ends it.
		while (problemState) {
			// Only the current key's release is awaited; other keys pressed meanwhile are ignored
			// and do not reset progress.
			yield return StartCoroutine (WaitForKey( currKey ));
			if (++i == cycleLength) {
				cycleComplete = true;
				Debug.Log ("W-D-S-A cycle completed: 0.5 * fallspeed");
			}
			i = i % cycleLength; //overflow; -> back to 0
			currKey = lastEffortCycle [i];
		}
	}

	IEnumerator WaitForKey (KeyCode key) 
	{
		// GetKeyUp is true only in the frame the key is released, so a held key counts only when
		// it is let go.
		while (!Input.GetKeyUp(key)) 
		{
			yield return null;
		}
	}

	public void findGameController() {
		// Called from Start; the coop check there and the game-over calls in FixedUpdate use the
		// reference set here.
		GameObject gameControllerObject = GameObject.FindWithTag ("GameController");
		if (gameControllerObject != null)
		{
			gameController = gameControllerObject.GetComponent<GameController>();
		}
		else if (gameControllerObject == null)
		{
			Debug.Log("Cannot find 'GameController' script");
		}
	}
}
