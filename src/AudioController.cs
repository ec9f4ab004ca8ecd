/*
 * Plays the main track when the scene starts, then lowers its volume by the frame's elapsed time
 * each frame, so it reaches silence after about one second.
 */
using UnityEngine;
using System.Collections;

public class AudioController : MonoBehaviour
{
	public AudioSource mainMusic;
	public AudioSource problemMusic;

    void Start()
    {
        mainMusic.Play ();
        StartCoroutine (fadeOutMain ());
    }

    /// <summary>
    /// Mirror of the fade-out: volume climbs with elapsed time until it passes 1 after about one
    /// second.
    /// </summary>
    IEnumerator fadeInMain() {
        var t = 0.0f;
        while (t < 1.0f)
        {
            t += Time.deltaTime;
            mainMusic.volume = t;
            yield return null;
        }
    }

    IEnumerator fadeOutMain() {
        var t = 1.0f;
        while (t > 0.0f)
        {
            t -= Time.deltaTime;
            mainMusic.volume = t;
            yield return null;
        }
    }
}
