/*
 * Runs the title screen: it shows the stored best score, flashes the mode prompt, plays the
 * attached audio and lists the controls. Pressing 1 or 2 writes that player count to a text file
 * before the "Main" scene loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.IO;

public class TitleController : MonoBehaviour
{
    public GUIText pressKeyText, highScoreText, controlText;
    // Use this for initialization
    private void Start()
    {
        fetchAndDisplayHighScore();
        StartCoroutine(textFlash());
        GetComponent<AudioSource>().Play();
        controlText.text = "Movement: W (up) A (left) D (right) \n Shooting: mouse (aim) LMB (shoot)";

    }

    // Update is called once per frame
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            File.WriteAllText("Assets/Other/PlayerCount.txt", "1");
            SceneManager.LoadScene("Main");
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            File.WriteAllText("Assets/Other/PlayerCount.txt", "2");
            SceneManager.LoadScene("Main");
        }

    }

    /// <summary>
    /// Loops until stopped: the prompt is hidden for 0.5 s, then shown for 1 s, a 1.5 s blink
    /// cycle.
    /// </summary>
    private IEnumerator textFlash()
    {
        while (true)
        {
            pressKeyText.text = string.Empty;
            yield return new WaitForSeconds(0.5f);
            pressKeyText.text = "PRESS 1 FOR SINGLE PLAYER \n PRESS 2 FOR CO-OP";
            yield return new WaitForSeconds(1f);
        }
    }
    /// <summary>
    /// The file's text is shown as it stands, without parsing it as a number.
    /// </summary>
    private void fetchAndDisplayHighScore(){
        // A first run has no file yet: the best score is then 0.
        highScoreText.text = "Current Best: " + (File.Exists("Assets/Other/HighScore.txt") ? File.ReadAllText("Assets/Other/HighScore.txt") : "0");
    }
}
