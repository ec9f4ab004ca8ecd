/*
 * Central game state: it holds score and lives, drives three hazard-spawning coroutines and a
 * per-second score ticker, and handles game over, high-score saving and music crossfades. Each
 * spawner waits startWait, then loops forever. It spawns a wave while its enable flag is set and
 * otherwise re-checks every frame. The flags are toggled by pauseRegularRoutines,
 * startRegularRoutines and increaseHazardDifficulty. Other scripts write lives directly and call
 * AddScore, GameOver and hitLine. Update mirrors score and lives into the GUI texts every frame,
 * and once gameOver is set it stops all coroutines and waits for R or Escape.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

/// <summary>
/// Per-type spawn settings, serializable so they appear as nested fields in the inspector.
/// </summary>
[Serializable]
public class Hazard {
    public GameObject hazard;
    /// <summary>
    /// x sets the spawn column (sharp hazards use either -x or +x), y the height, and z anchors
    /// each spawner's random z range.
    /// </summary>
    public Vector3 spawnValues;
    public int hazardCount;
    /// <summary>
    /// spawnWait separates hazards within a wave; waveWait follows the last hazard of a wave.
    /// </summary>
    public float spawnWait;
    public float waveWait;
}

[Serializable]
public class SharpHazard : Hazard {
}

[Serializable]
public class GroundHazard : Hazard {

}

[Serializable]
public class AirHazard : Hazard {
    /// <summary>
    /// Played seven seconds before each air hazard appears.
    /// </summary>
    public AudioSource hazardSound;
}

public class GameController : MonoBehaviour
{
    public SharpHazard sH;
    public GroundHazard gH;
    public AirHazard aH;

    public bool enableSharpHazards = true;
    public bool enableGroundHazards = true;
    public bool enableAirHazards = false;
    /// <summary>
    /// Air hazards are switched on by the first difficulty increase or by startRegularRoutines; the
    /// time score only by startRegularRoutines.
    /// </summary>
    public bool enableTimeScore = false;

    public float startWait = 3;
    public int timeScore = 1;
    public int lives = 3;
    public GUIText scoreText;
    public GUIText restartText;
    public GUIText gameOverText;
    public GUIText gameOverText_shadow;
    public GUIText livesText;
    public GUIText hitText;

    public AudioSource mainMusic;
    public AudioSource problemMusic;
    private Coroutine engineProblemRoutine;

    public bool coop;

    private Vector3[] spawnPosArray;
    private int spawnPosIndex;
    private bool gameOver;
    private int score;
    private int difficultyLevel;

    /// <summary>
    /// Pool of messages hitLine picks from at random after a survivable hit.
    /// </summary>
    private string[] curses = new string[] {"Ouch!", "Look out!", "Cor blimey!", "I will get ya' filthy scum!", "Come at me like a gentleman!"};

    void Start()
    {
        gameOver = false;
        restartText.text = string.Empty;
        gameOverText.text = string.Empty;
        gameOverText_shadow.text = string.Empty;
        livesText.text = string.Empty;
        hitText.text = string.Empty;

        // Throws if the player count file is missing or holds anything but 1 or 2, which aborts
        // the rest of Start.
        adjustPlayerCount ();

        score = 0;
        UpdateScore();

        mainMusic.volume = 1.0f;
        mainMusic.Play();
        // Both tracks play from the start and the problem track is kept silent, so switchMusic
        // only has to change volumes.
        problemMusic.volume = 0.0f;
        problemMusic.Play();

        // The spawners run side by side, each waiting startWait before its first wave; the score
        // ticker starts at once but adds nothing until enableTimeScore is set.
        StartCoroutine(SpawnSharpWaves());
        StartCoroutine(SpawnGroundWaves());
        StartCoroutine(SpawnAirWaves());
        StartCoroutine(TimeScoreIncreaser());
    }

    void Update()
    {
        UpdateScore();
        UpdateLives();
        if (gameOver) {
            // Runs every frame after game over and stops every coroutine on this component,
            // including spawners and the score ticker.
            StopAllCoroutines ();
            restartText.text = "Press 'R' for Restart or ESC to go to title screen";
            if (Input.GetKeyDown (KeyCode.R)) {
                SceneManager.LoadScene ("Main");
            }
            if (Input.GetKeyDown (KeyCode.Escape)) {
                SceneManager.LoadScene ("Title");
            }
        } 
    }

    /// <summary>
    /// The spawn loops read their flags only between waves, so a wave already in progress finishes
    /// before the pause takes effect.
    /// </summary>
    public void pauseRegularRoutines() {
        enableSharpHazards = false;
        enableGroundHazards = false;
        enableAirHazards = false;
        enableTimeScore = false;
    }

    /// <summary>
    /// Also enables air hazards even if difficulty has not yet reached level 1.
    /// </summary>
    public void startRegularRoutines() {
        enableSharpHazards = true;
        enableGroundHazards = true;
        enableAirHazards = true;
        enableTimeScore = true;
    }

    IEnumerator SpawnSharpWaves()
    {
        yield return new WaitForSeconds(startWait);
        while (true)
        {
            if (enableSharpHazards) {
                for (int i = 0; i < sH.hazardCount; i++)
                {
                    // Float Random.Range includes both ends, so z falls in [-z, z + 2]; the next
                    // lines pick the -x or +x side with equal chance.
                    Vector3 spawnPosLeft = new Vector3(-sH.spawnValues.x, sH.spawnValues.y, Random.Range(-sH.spawnValues.z, sH.spawnValues.z + 2));
                    Vector3 spawnPosRight = new Vector3(sH.spawnValues.x, sH.spawnValues.y, Random.Range(-sH.spawnValues.z, sH.spawnValues.z + 2));
                    spawnPosArray = new Vector3[] { spawnPosRight, spawnPosLeft };
                    spawnPosIndex = Random.Range(0, spawnPosArray.Length);
                    GameObject hazard = sH.hazard;
                    Vector3 spawnPosition = spawnPosArray[spawnPosIndex];
                    Quaternion spawnRotation = Quaternion.Euler(0, 0, 0);
                    // This sets rotation on the prefab's Rigidbody; the new instance takes its
                    // rotation from Instantiate's argument.
                    sH.hazard.GetComponent<Rigidbody>().rotation = spawnRotation;
                    Instantiate(hazard, spawnPosition, spawnRotation);
                    Debug.Log(sH.GetType() + " spawned at position " + spawnPosArray[spawnPosIndex]);
                    // With hazardCount 3 and spawnWait 1, a wave spans about 3 s before waveWait
                    // starts.
                    yield return new WaitForSeconds(sH.spawnWait);
                }
                yield return new WaitForSeconds(sH.waveWait);
            } else {
                // Yielding null re-checks the flag every frame without blocking the game.
                yield return null;
            }
        }
    }

    IEnumerator SpawnGroundWaves()
    {
        yield return new WaitForSeconds(startWait);
        while (true)
        {
            if (enableGroundHazards) {
                for (int i = 0; i < gH.hazardCount; i++)
                {
                    Vector3 spawnPosition = new Vector3(gH.spawnValues.x, gH.spawnValues.y, Random.Range(gH.spawnValues.z, gH.spawnValues.z - 3));
                    GameObject hazard = gH.hazard;
                    // Ground hazards spawn at a fixed x and height, rotated 90 degrees about x.
                    Quaternion spawnRotation = Quaternion.Euler(90, 0, 0);
                    gH.hazard.GetComponent<Rigidbody>().rotation = spawnRotation;
                    Instantiate(hazard, spawnPosition, spawnRotation);
                    Debug.Log(gH.GetType() + " spawned at position " + spawnPosition);
                    yield return new WaitForSeconds(gH.spawnWait);
                }
                yield return new WaitForSeconds(gH.waveWait);
            } else {
                yield return null;
            }
        }
    }

    IEnumerator SpawnAirWaves()
    {
        yield return new WaitForSeconds(startWait);
        while (true)
        {
            if (enableAirHazards) {
                for (int i = 0; i < aH.hazardCount; i++)
                {
                    aH.hazardSound.Play ();
                    // The sound leads each air hazard by seven seconds, and that delay adds to the
                    // wave's duration.
                    yield return new WaitForSeconds(7);
                    Vector3 spawnPosition = new Vector3(aH.spawnValues.x, aH.spawnValues.y, Random.Range(aH.spawnValues.z, aH.spawnValues.z + 1.5f));
                    GameObject hazard = aH.hazard;
                    Quaternion spawnRotation = Quaternion.Euler(180, -90, -90);
                    aH.hazard.GetComponent<Rigidbody>().rotation = spawnRotation;
                    Instantiate(hazard, spawnPosition, spawnRotation);
                    Debug.Log(aH.GetType() + " spawned at position " + spawnPosition);
                    yield return new WaitForSeconds(aH.spawnWait);
                }
                yield return new WaitForSeconds(aH.waveWait);
            } else {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Adds timeScore once per second while enabled; with timeScore 1, 30 enabled seconds add 30
    /// points.
    /// </summary>
    IEnumerator TimeScoreIncreaser()
    {
        while (true)
        {
            if (enableTimeScore) {
                score += timeScore;
                yield return new WaitForSeconds(1);
            } else {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Each call adds one hazard to both sharp and ground waves. Trace from sharp waveWait 2: level
    /// 1 gives 2.5; level 2 adds 0.5 to reach 3.0, which is not above 3, so it stays; level 3 gives
    /// 3.5 and then drops to 2.5.
    /// </summary>
    public void increaseHazardDifficulty() {
        difficultyLevel += 1;
        sH.hazardCount += 1;
        sH.waveWait += 0.5f;
        gH.hazardCount += 1;
        // Ground waveWait drops by 1 per call while above 5, so from 8 it goes 7, 6, 5 and then
        // stays at 5.
        if (gH.waveWait > 5) {
            gH.waveWait -= 1;
        }
        // Air hazards are switched on only when the first difficulty level is reached.
        if (difficultyLevel == 1) {
            enableAirHazards = true;
        }
        if (difficultyLevel > 1 && sH.waveWait > 3) {
            sH.waveWait -= 1;
        }
    }

    public void AddScore(int newScoreValue)
    {
        score += newScoreValue;
    }

    void UpdateScore()
    {
        scoreText.text = "Score: " + score;
    }

    void UpdateLives()
    {
        livesText.text = "Lives: " + lives;
    }

    /// <summary>
    /// Each call clears the text after its own three seconds, so an earlier call can clear a newer
    /// message before its three seconds are up.
    /// </summary>
    public IEnumerator hitLine()
    {
        hitText.text = curses[Random.Range(0, curses.Length)];
        yield return new WaitForSeconds(3);
        hitText.text = string.Empty;
    }

    public void GameOver()
    {
        // The high score is saved before gameOver is set; the file path is relative to the working
        // directory.
        updateHighScore();
        gameOverText.text = "DEFLATED";
        gameOverText_shadow.text = "DEFLATED";
        // Update reacts to this flag from the next frame on.
        gameOver = true;
    }

    public bool getGameOver() {
        return this.gameOver;
    }

    public void updateHighScore() {
        // The file must hold one integer; other content throws here. A missing file counts as 0.
        int hs = System.IO.File.Exists ("Assets/Other/HighScore.txt") ? int.Parse (System.IO.File.ReadAllText ("Assets/Other/HighScore.txt")) : 0;
        // Only a strictly higher score overwrites the file; a tie leaves it unchanged.
        if (score > hs) {
            System.IO.File.WriteAllText ("Assets/Other/HighScore.txt", "" + score);
        }
    }

    /// <summary>
    /// Crossfades by elapsed time over about one second. The direction depends on mainMusic being
    /// at exactly full volume, so a call made mid-fade fades main in instead.
    /// </summary>
    public IEnumerator switchMusic() {
        var t = 1.0f;
        if (mainMusic.volume == 1) {
            while (t >= 0.0f) {
                t -= Time.deltaTime;
                mainMusic.volume = t;
                problemMusic.volume = 1.0f - t;
                yield return null;
            }
        } else {
            while (t >= 0.0f) {
                t -= Time.deltaTime;
                problemMusic.volume = t;
                mainMusic.volume = 1.0f - t;
                yield return null;
            }
        }
    }

    public IEnumerator fadeOutAndStop(AudioSource music) {
        var t = 1.0f;
        // A source already at zero volume is stopped at once, with no fade.
        if (music.volume != 0f) {
            while (t >= 0.0f) {
                t -= Time.deltaTime;
                music.volume = t;
                yield return null;
            }
        }
        music.Stop();
    }

    private void adjustPlayerCount() {
        // The file must hold 1 or 2; any other number, a non-number or a missing file throws.
        int n = int.Parse (System.IO.File.ReadAllText ("Assets/Other/PlayerCount.txt"));
        if (n == 1) {
            coop = false;
        }
        else if (n == 2) {
            coop = true;
        }
        else
            throw new System.Exception("Forbidden player count");

    }
}
