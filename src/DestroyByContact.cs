/*
 * Resolves trigger contacts by comparing tag strings, and checks whether its own object is a
 * hazard or the player. Start looks up the GameController by tag. OnTriggerEnter then routes by
 * tag: boundary contacts are ignored, and a bullet hitting a hazard whose tag contains "Points"
 * scores and destroys both. Hazards ignore each other, and a player touching a hazard either loses
 * a life or ends the game.
 */
using UnityEngine;
using System;

public class DestroyByContact : MonoBehaviour
{
	public int scoreValue;
    private GameController gameController;
    public GameObject birdSplat;
    public GameObject balloonExplosion;

	void Start ()
	{
		GameObject gameControllerObject = GameObject.FindWithTag ("GameController");
        if (gameControllerObject != null)
        {
            gameController = gameControllerObject.GetComponent<GameController>();
        }
        if (gameControllerObject == null)
        {
            Debug.Log("Cannot find 'GameController' script");
        }
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Boundary")
		{
			return;
		}

		//bullet to enemy, destroy enemy and add points
		if (this.gameObject.tag.Contains("Hazard") && other.gameObject.tag == "Bullet")
		{
			// Hazards without "Points" in their tag are not destroyed by bullets, and neither
			// object is destroyed here.
			if (this.gameObject.tag.Contains ("Points"))
			{
                gameController.AddScore(scoreValue);
				Destroy (other.gameObject);
				Destroy (gameObject);
				// Destroy is deferred to the end of the frame, so transform still reads the
				// hazard's position for the splat.
				Instantiate (birdSplat, transform.position, transform.rotation);
			}
			return;
		}

		//hazard to enemy, pass
		if (this.gameObject.tag.Contains("Hazard") && other.gameObject.tag.Contains("Hazard"))
		{
			return;
		}

		//player to hazard, hit
		if (this.gameObject.tag == "Player" && other.tag.Contains("Hazard")) 
		{
			//sharp hazard
			if (!other.tag.Contains ("Points")) {
				//one hit, game ends
				gameController.lives = 0;
				// A sharp hazard ends the game on any contact, whatever lives were left.
				gameController.GameOver ();
				Destroy (this.gameObject);
				Instantiate (balloonExplosion, transform.position, transform.rotation);
			} else {
				//deflate air hazard
				if (gameController.lives > 1) {
					// From 3 lives, contacts leave 2, then 1; the next contact takes the else
					// branch and ends the game.
					gameController.lives -= 1;
					// The coroutine runs on this component, so it is tied to this object's
					// lifetime, not the controller's.
					StartCoroutine (gameController.hitLine ());	
				} else {
					gameController.lives = 0;
					gameController.GameOver ();
					Destroy (this.gameObject);
					Instantiate (balloonExplosion, transform.position, transform.rotation);
				}
			}
		}
	}
}
