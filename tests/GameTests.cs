/*
 * Plays the example's scenes through Engine.Frame and checks both the lines the stub engine prints
 * to the captured console and the scripts' public fields. Each test gets a new temporary folder as
 * the current directory, with a high score of 0 written in it, because the scripts read and write
 * files under Assets/Other relative to that directory. The helpers hold keys for a number of
 * frames, press a key for one frame and then release it, and copy prefabs into the scene. A frame
 * is 0.02 s, so 50 frames are one second of game time.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine's state is shared: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the scenes as the example builds them, in a working folder of its own.</summary>
public class GameTests : IDisposable
{
    const string HighScore = "Assets/Other/HighScore.txt";
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own unique folder.
    /// </summary>
    readonly string folder = Directory.CreateTempSubdirectory().FullName;
    readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        Directory.CreateDirectory(Path.Combine(folder, "Assets/Other"));
        // The current directory belongs to the whole process, which is why the tests must not run
        // in parallel.
        Directory.SetCurrentDirectory(folder);
        File.WriteAllText(HighScore, "0");
        // Everything Engine.Print writes, including Debug.Log and text and sound changes, lands in
        // output, and Printed returns all of it so far.
        Console.SetOut(output);
        SceneManager.scenes["Title"] = Scenes.TitleScene;
        SceneManager.scenes["Main"] = Scenes.MainScene;
    }

    public void Dispose()
    {
        // The process steps out of the folder before deleting it, since a directory in use as the
        // current one may not be removable.
        Directory.SetCurrentDirectory(Path.GetTempPath());
        Directory.Delete(folder, true);
    }

    string Printed => output.ToString();

    static void Load(string scene, int players = 1)
    {
        // The count is written as text, e.g. "3". It is written before the load so the file is in
        // place when the new scene's scripts run.
        File.WriteAllText("Assets/Other/PlayerCount.txt", "" + players);
        SceneManager.LoadScene(scene);
    }

    static void Hold(int frames, bool fire, params KeyCode[] keys)
    {
        // The keys stay held for every frame of the loop; the next Hold or Run call replaces them.
        Input.Hold(fire, keys);
        for (int i = 0; i < frames; i++) Engine.Frame();
    }

    static void Run(int frames, params KeyCode[] keys) => Hold(frames, false, keys);

    /// <summary>
    /// The key is down only on the first frame, so GetKeyDown is true there and GetKeyUp on the
    /// frame after it.
    /// </summary>
    static void Press(KeyCode key, int after = 2)
    {
        Run(1, key);
        Run(after);
    }

    /// <summary>
    /// If no scene object has the tag, FindWithTag gives null and this call throws.
    /// </summary>
    static T Find<T>(string tag) => GameObject.FindWithTag(tag).GetComponent<T>();

    static GameObject Named(string name) => Engine.Scene.FirstOrDefault(g => g.name == name);

    /// <summary>
    /// Euler(0,0,0) is the identity, so a copy faces +z. The copy joins the scene at once, whether
    /// or not a frame is running.
    /// </summary>
    static GameObject Spawn(GameObject prefab, Vector3 at) => (GameObject)GameObject.Instantiate(prefab, at, Quaternion.Euler(0, 0, 0));

    [Fact]
    public void TitleShowsTheBestScoreAndStartsSoloOrCoop()
    {
        // With no high-score file, the title is expected to show a best of 0.
        File.Delete(HighScore);
        // Outside a frame LoadScene builds the scene at once, and the first Run calls Start.
        SceneManager.LoadScene("Title");
        Run(1);
        Assert.Contains("High Score Text: Current Best: 0", Printed);
        Assert.Contains("Control Text: Movement", Printed);
        File.WriteAllText(HighScore, "42");
        foreach ((KeyCode key, bool coop, float dropDownTime) in new[] { (KeyCode.Alpha1, false, 90f), (KeyCode.Alpha2, true, 60f) })
        {
            SceneManager.LoadScene("Title");
            // The key is read during this frame, any scene change takes effect at its end, and the
            // next frame starts Main's scripts. A solo start is expected to set dropDownTime to 90
            // and a coop start to 60.
            Run(1, key);
            Run(1);
            Assert.Equal(coop, Find<GameController>("GameController").coop);
            Assert.Equal(dropDownTime, Find<PilotController>("Player").dropDownTime);
        }
        Assert.Contains("High Score Text: Current Best: 42", Printed);
        // The last pass pressed Alpha2, so the file now holds "2".
        Assert.Equal("2", File.ReadAllText("Assets/Other/PlayerCount.txt"));
    }

    [Fact]
    public void MainShowsScoreAndLivesAndSpawnsAfterStartWaitUnlessThePlayerCountIsForbidden()
    {
        // Three players is expected to raise an exception, which Engine.Report prints, and no
        // hazard is expected in the next 4 s.
        Load("Main", players: 3);
        Run(200);
        Assert.Contains("Exception: Forbidden player count", Printed);
        Assert.DoesNotContain("spawned", Printed);

        Load("Main");
        // After 150 frames (3 s) nothing has spawned yet, and the very next frame is expected to
        // spawn both sharp and ground hazards.
        Run(150);
        Assert.Contains("Score Text: Score: 0", Printed);
        Assert.Contains("Lives Text: Lives: 3", Printed);
        Assert.DoesNotContain("spawned", Printed);
        Run(1);
        Assert.Contains("SharpHazard spawned at position", Printed);
        Assert.Contains("GroundHazard spawned at position", Printed);
        Assert.NotNull(GameObject.FindWithTag("Hazard"));
    }

    [Fact]
    public void TimeScoreAddsTimeScoreEachSecondWhileEnabled()
    {
        Load("Main");
        Run(1);
        GameController controller = Find<GameController>("GameController");
        // While enableTimeScore is false, 100 frames add nothing; once it is enabled, the next 60
        // frames are expected to add 5 twice.
        controller.timeScore = 5;
        Run(100);
        Assert.Equal("Score: 0", controller.scoreText.text);
        controller.enableTimeScore = true;
        Run(60);
        Assert.Equal("Score: 10", controller.scoreText.text);
    }

    [Fact]
    public void PilotRisesSinksSteersWithinItsCapsAndBoundaryAndCrashesAtTheBottom()
    {
        Load("Main");
        RandomProblemGenerator problems = Find<RandomProblemGenerator>("GameController");
        // Setting both ends to 1000, against 1 in the engine-problem test, is meant to keep the
        // problem out of this test's 2200 frames.
        problems.rangeStart = problems.rangeEnd = 1000;
        Run(1);
        Find<GameController>("GameController").pauseRegularRoutines();
        Rigidbody balloon = Find<Rigidbody>("Player");
        Run(100, KeyCode.W);
        Assert.True(balloon.position.z > 0.4f);
        Run(50);
        // After 50 frames with no key, the balloon is expected to sink at 0.5 units a second.
        Assert.Equal(-0.5f, balloon.velocity.z);
        Run(250, KeyCode.W, KeyCode.A);
        // With A held, x stops at the -6 boundary while the x velocity settles just under 3 in
        // size.
        Assert.InRange(balloon.position.x, -6.1f, -6);
        Assert.InRange(balloon.velocity.x, -3, -2.8f);
        Run(500, KeyCode.W, KeyCode.D);
        Assert.InRange(balloon.position.x, 6, 6.1f);
        Assert.InRange(balloon.position.z, 6, 6.2f);
        Assert.InRange(balloon.velocity.x, 2.8f, 3);
        // At 1300 frames (26 s) with nothing held, the balloon reaches the bottom and the game
        // ends.
        Run(1300);
        Assert.Contains("Game Over Text: DEFLATED", Printed);
        Assert.Contains("Press 'R' for Restart", Printed);
        // Object's == counts a destroyed object as equal to null, which a plain null check would
        // miss.
        Assert.True(GameObject.FindWithTag("Player") == null);
        Assert.NotNull(Named("Explosion"));
    }

    [Fact]
    public void GunnerFiresTowardThePointerAtMostOnceEveryFireRate()
    {
        Load("Main");
        Run(1);
        // The camera maps x 700 to (700-400)/20 = 15 units right of centre at z 0, so shots are
        // expected to fly along +x.
        Input.mousePosition = new Vector3(700, 300, 0);
        Hold(40, true);
        // Each shot plays the player's AudioSource once, so four plays in 40 frames (0.8 s) count
        // four shots.
        Assert.Equal(4, Regex.Matches(Printed, "Player plays").Count);
        Assert.True(Named("Shot").GetComponent<Rigidbody>().velocity.x > 11.9f);
        Assert.Equal(new[] { 45f, 135f, -45f, -135f, 90f },
            new[] { 20f, 170f, -20f, -170f, 90f }.Select(Find<GunnerController>("Player").RestrainAngle));
    }

    [Fact]
    public void MoversMoveTheirObjects()
    {
        Load("Main");
        Run(1);
        GameController controller = Find<GameController>("GameController");
        controller.pauseRegularRoutines();
        Transform player = GameObject.FindWithTag("Player").transform;
        // Over 50 frames (1 s) the sharp hazard is expected to go from z -4 to -2 at speed 2, and
        // the ground hazard from x -9 to -6 at xSpeed 3.
        Transform sharp = Spawn(controller.sH.hazard, new Vector3(5, 0, -4)).transform;
        Transform ground = Spawn(controller.gH.hazard, new Vector3(-9, 0, -3)).transform;
        Transform bird = Spawn(controller.aH.hazard, new Vector3(-9, 0, 4)).transform;
        float birdDistance = (bird.position - player.position).magnitude;
        Run(50);
        Assert.InRange(sharp.position.z, -2.01f, -1.99f);
        Assert.InRange(ground.position.x, -6.01f, -5.99f);
        Assert.True((bird.position - player.position).magnitude < birdDistance - 1);

        // The load happens at once here, outside a frame, so the balloon can be found before any
        // frame runs.
        SceneManager.LoadScene("Title");
        Transform balloon = Named("Title Balloon").transform;
        float[] heights = Enumerable.Range(0, 200).Select(_ => { Run(1); return balloon.position.z; }).ToArray();
        Assert.InRange(heights.Max(), 0.98f, 1.04f);
        Assert.InRange(heights.Min(), -1.04f, -0.98f);
        // Above the physics rate, Update runs twice while the body sits past the edge.
        BounceInPlace bounce = balloon.GetComponent<BounceInPlace>();
        balloon.position = new Vector3(0, 0, 1.02f);
        bounce.zSpeed = 1;
        // Update is non-public, so it is reached by reflection.
        for (int i = 0; i < 2; i++) typeof(BounceInPlace).GetMethod("Update", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(bounce, null);
        Assert.Equal(-1, bounce.zSpeed);
    }

    [Fact]
    public void ShotKillsAPointsHazardForItsScoreAndPassesASharpOne()
    {
        Load("Main");
        Run(1);
        GameController controller = Find<GameController>("GameController");
        GameObject shot = Find<GunnerController>("Player").shot;
        // Each shot starts inside its hazard, so the pair overlaps on the first Triggers pass.
        GameObject ground = Spawn(controller.gH.hazard, new Vector3(-3, 0, 3)), groundShot = Spawn(shot, new Vector3(-3, 0, 3));
        GameObject sharp = Spawn(controller.sH.hazard, new Vector3(3, 0, 3)), sharpShot = Spawn(shot, new Vector3(3, 0, 3));
        Run(2);
        Assert.Equal("Score: 10", controller.scoreText.text);
        Assert.True(ground == null && groundShot == null);
        Assert.NotNull(Named("Splat"));
        // The sharp hazard and its shot are both expected to survive the contact.
        Assert.True(sharp != null && sharpShot != null);
    }

    [Fact]
    public void HazardHitsCostALifeWithACurseAndTheLastOrASharpOneEndTheGame()
    {
        Load("Main");
        Run(1);
        GameController controller = Find<GameController>("GameController");
        Transform player = GameObject.FindWithTag("Player").transform;
        // A ground hazard placed on the player is expected to cost one life, show a hit text, and
        // clear that text within 3 s.
        Spawn(controller.gH.hazard, player.position);
        Run(1);
        Assert.Equal(2, controller.lives);
        Assert.NotEqual(string.Empty, controller.hitText.text);
        Run(150);
        Assert.Equal(string.Empty, controller.hitText.text);
        // With one life left, the next hit is expected to end the game and destroy the player, so
        // the kept Transform compares equal to null.
        controller.lives = 1;
        Spawn(controller.gH.hazard, player.position);
        Run(1);
        Assert.True(controller.getGameOver());
        Assert.Equal("Lives: 0", controller.livesText.text);
        Assert.True(player == null);

        // A fresh Main scene checks that a sharp hazard ends the game at once, leaving 0 lives.
        Load("Main");
        Run(1);
        controller = Find<GameController>("GameController");
        Spawn(controller.sH.hazard, GameObject.FindWithTag("Player").transform.position);
        Run(1);
        Assert.True(controller.getGameOver());
        Assert.Equal(0, controller.lives);
    }

    [Fact]
    public void BoundaryRemovesWhatLeavesIt()
    {
        Load("Main");
        Run(1);
        // The boundary box is 26 deep and the shot 0.3, so they overlap while |z| < 13.15. The
        // shot is expected inside after 50 frames and outside after 80.
        GameObject shot = Spawn(Find<GunnerController>("Player").shot, new Vector3(9, 0, 0));
        Run(50);
        Assert.True(shot != null);
        Run(30);
        Assert.True(shot == null);
    }

    [Fact]
    public void EngineProblemDropsTheBalloonUntilItsKeysArePressedInTheLoggedOrder()
    {
        Load("Main");
        RandomProblemGenerator problems = Find<RandomProblemGenerator>("GameController");
        problems.rangeStart = problems.rangeEnd = 1;
        Run(1);
        GameController controller = Find<GameController>("GameController");
        PilotController pilot = Find<PilotController>("Player");
        // W is held for 9 s. The expected drop speed lies just past -12/90, where 90 is the solo
        // dropDownTime.
        Run(450, KeyCode.W);
        Assert.Contains("Problem Text: What's that weird sound coming from the engine?", Printed);
        Assert.Contains("Problem Text: Uh oh, this isn't looking good!", Printed);
        Assert.True(pilot.problemState);
        Assert.False(controller.enableGroundHazards);
        Assert.InRange(pilot.GetComponent<Rigidbody>().velocity.z, -12.2f / 90, -12 / 90f);

        // Reads the logged "Ordered: {…}" list, e.g. "{E, Q, T}", back into KeyCodes.
        KeyCode[] ordered = Regex.Match(Printed, @"Ordered: \{(.*)\}").Groups[1].Value.Split(", ").Select(Enum.Parse<KeyCode>).ToArray();
        // A stray press of the second key first must not stop the right order from being taken up
        // by the presses that follow; only the third key ends the problem.
        foreach (KeyCode key in new[] { ordered[1], ordered[0], ordered[1] }) Press(key, 10);
        Assert.True(pilot.problemState);
        Press(ordered[2], 10);
        Assert.False(pilot.problemState);
        // The trailing newline makes the score match the bonus exactly, not just as a prefix of a
        // larger number.
        int bonus = int.Parse(Regex.Match(Printed, @"(\d+) points time bonus!").Groups[1].Value);
        Run(150);
        Assert.Contains("Score Text: Score: " + bonus + "\n", Printed);
        Assert.True(controller.enableSharpHazards && controller.enableGroundHazards);
        Assert.Equal((3, 3), (controller.sH.hazardCount, controller.gH.hazardCount));
        Assert.Equal(4, problems.problemSequenceLength);
        // For example 90 + 0.75 × 90 / 4 = 106.875.
        Assert.Equal(90 + 0.75f * 90 / 4, pilot.dropDownTime);
    }

    [Fact]
    public void DifficultyLevelRisesWithEachCall()
    {
        Load("Main");
        Run(1);
        GameController controller = Find<GameController>("GameController");
        // The first call is expected to enable air hazards, and the second to leave sH.waveWait at
        // 4.
        controller.increaseHazardDifficulty();
        Assert.True(controller.enableAirHazards);
        controller.increaseHazardDifficulty();
        Assert.Equal(4, controller.sH.waveWait);
    }

    [Fact]
    public void LastEffortCycleHalvesTheDropForCycleEffectTime()
    {
        Load("Main");
        Run(60);
        PilotController pilot = Find<PilotController>("Player");
        Rigidbody balloon = pilot.GetComponent<Rigidbody>();
        // The problem is forced on without the generator, and the balloon's drop after one frame
        // becomes the reference.
        pilot.problemState = true;
        Run(1);
        float drop = balloon.velocity.z;
        foreach (KeyCode key in new[] { KeyCode.W, KeyCode.D, KeyCode.S, KeyCode.A }) Press(key);
        Run(1);
        // Right after W, D, S and A are pressed, the drop is expected to be halved; 50 frames (1
        // s) later it is back to full.
        Assert.Equal(drop / 2, balloon.velocity.z, 4);
        Run(50);
        Assert.Equal(drop, balloon.velocity.z, 4);
    }

    [Fact]
    public void GameOverKeepsTheBestScoreAndOffersRestartOrTitle()
    {
        File.Delete(HighScore);
        Load("Main");
        Run(1);
        GameController controller = Find<GameController>("GameController");
        // A score of 50 with no previous file becomes the best and is saved.
        controller.AddScore(50);
        controller.GameOver();
        Assert.Equal("50", File.ReadAllText(HighScore));
        // R is read in this frame and reloads Main at its end, so "Scene Main" is expected twice
        // in all.
        Run(1, KeyCode.R);
        Run(1);
        Assert.Equal(2, Regex.Matches(Printed, "Scene Main").Count);
        controller = Find<GameController>("GameController");
        controller.AddScore(20);
        controller.GameOver();
        // A lower score of 20 leaves the saved best at 50.
        Assert.Equal("50", File.ReadAllText(HighScore));
        Run(1, KeyCode.Escape);
        Run(1);
        Assert.Contains("High Score Text: Current Best: 50", Printed);
    }

    [Fact]
    public void MusicFadesSwitchesAndStopsAndTheBalloonExplodesInPlace()
    {
        SceneManager.LoadScene("Title");
        AudioSource intro = Named("Intro Music").GetComponent<AudioSource>();
        Run(25);
        // The intro volume is expected to fall from 1 to 0.5 in 25 frames (0.5 s) and reach 0
        // within 55.
        Assert.InRange(intro.volume, 0.49f, 0.51f);
        Run(30);
        Assert.Equal(0, intro.volume);

        Load("Main");
        Run(1);
        GameController controller = Find<GameController>("GameController");
        // The first switch is expected to silence the main music and bring the problem music to
        // full, and the second to swap them back.
        foreach ((float main, float problem) in new[] { (0f, 1f), (1f, 0f) })
        {
            controller.StartCoroutine(controller.switchMusic());
            Run(55);
            Assert.Equal((main, problem), (controller.mainMusic.volume, controller.problemMusic.volume));
        }
        controller.StartCoroutine(controller.fadeOutAndStop(controller.mainMusic));
        Run(55);
        Assert.Equal(0, controller.mainMusic.volume);
        Assert.Contains("Main Music stops", Printed);

        Transform player = GameObject.FindWithTag("Player").transform;
        player.GetComponent<BalloonFXController>().explode();
        Assert.Equal(player.position, Named("Explosion").transform.position);
    }

    [Fact]
    public void ProblemRulesSortPickAndDescribeTheKeys()
    {
        Load("Main");
        RandomProblemGenerator problems = Find<RandomProblemGenerator>("GameController");
        KeyCode[] keys = { KeyCode.Q, KeyCode.Alpha3, KeyCode.E, KeyCode.T };
        // Keys sort by their ASCII values: Alpha3 is 51, E 101, Q 113 and T 116.
        Assert.Equal(new[] { KeyCode.Alpha3, KeyCode.E, KeyCode.Q, KeyCode.T }, problems.sortByOrdering(keys, "ascending"));
        Assert.Equal(new[] { KeyCode.T, KeyCode.Q, KeyCode.E, KeyCode.Alpha3 }, problems.sortByOrdering(keys, "descending"));
        Assert.Equal(keys, problems.sortByOrdering(keys, "inorder"));
        // Assert.Throws matches the exact type, so a plain Exception is expected for an unknown
        // ordering.
        Assert.Throws<Exception>(() => problems.sortByOrdering(keys, "sideways"));
        // Picking four of four keys must give each key once; asking for five of four throws.
        Assert.Equal(keys.OrderBy(k => k), problems.generateUniqueRandomArray(4, keys.ToList()).OrderBy(k => k));
        Assert.Throws<Exception>(() => problems.generateUniqueRandomArray(5, keys.ToList()));
        Assert.EndsWith("kool bore, single cylinder engine, fuel tank cap, \nside valve", problems.generateProblemText(keys, "inorder"));
        // An iterator's body runs only when MoveNext is called, so the exception comes from
        // MoveNext.
        Assert.Throws<Exception>(() => problems.GenerateProblem(0).MoveNext());
    }
}
