// The host's part: builds the scenes "Title" and "Main" from the project's classes, with their fields set
// as the engine's scene files would hold them. The example and the tests register these builders.
using UnityEngine;

/// <summary>
/// Each builder runs inside Engine.Load after the old scene has been emptied. Every GameObject it
/// makes without the prefab flag joins the new scene, and prefabs stay out until they are
/// instantiated.
/// </summary>
public static class Scenes
{
    public static void TitleScene()
    {
        GameObject title = new GameObject("Title");
        TitleController controller = title.AddComponent<TitleController>();
        title.AddComponent<AudioSource>();
        controller.pressKeyText = Text("Press Key Text");
        controller.highScoreText = Text("High Score Text");
        controller.controlText = Text("Control Text");

        AudioController intro = new GameObject("Intro Music").AddComponent<AudioController>();
        // One AudioSource fills both music fields, so a fade or stop through either field acts on
        // the same sound.
        intro.mainMusic = intro.problemMusic = intro.gameObject.AddComponent<AudioSource>();

        GameObject balloon = new GameObject("Title Balloon");
        BounceInPlace bounce = balloon.AddComponent<BounceInPlace>();
        // With these values the tests expect the title balloon's z to swing between about -1 and
        // 1.
        bounce.zSpeed = 1;
        bounce.variance = 1;
        balloon.AddComponent<Rigidbody>();
    }

    public static void MainScene()
    {
        // The tag lets GameObject.FindWithTag("GameController") reach this object, as the tests
        // do.
        GameObject game = new GameObject("Game Controller") { tag = "GameController" };
        GameController controller = game.AddComponent<GameController>();
        controller.scoreText = Text("Score Text");
        controller.restartText = Text("Restart Text");
        controller.gameOverText = Text("Game Over Text");
        controller.gameOverText_shadow = Text("Game Over Shadow");
        controller.livesText = Text("Lives Text");
        controller.hitText = Text("Hit Text");
        controller.mainMusic = Sound("Main Music");
        controller.problemMusic = Sound("Problem Music");

        // Splat and Explosion are prefabs holding only a Transform; copies of them enter the scene
        // when instantiated.
        GameObject splat = new GameObject("Splat", true), explosion = new GameObject("Explosion", true);
        // The tags sort the prefabs: the sharp hazard is "Hazard", the ground hazard and the bird
        // are "HazardPoints", and the shot is "Bullet". The third argument is the edge of each
        // collider cube.
        GameObject shot = Prefab("Shot", "Bullet", 0.3f), sharp = Prefab("Sharp Hazard", "Hazard", 1);
        GameObject ground = Prefab("Ground Hazard", "HazardPoints", 1), bird = Prefab("Bird", "HazardPoints", 1);
        shot.AddComponent<Mover>().speed = 12;
        sharp.AddComponent<Mover>().speed = 2;
        sharp.AddComponent<DestroyByContact>();
        ground.AddComponent<XZMover>().xSpeed = 3;
        bird.AddComponent<Homing>().flyingSpeed = 3;
        // Only the points hazards get a score and the splat: 10 for the ground hazard and 20 for
        // the bird, and the tests expect a shot to earn the 10.
        foreach ((GameObject hazard, int score) in new[] { (ground, 10), (bird, 20) })
        {
            DestroyByContact contact = hazard.AddComponent<DestroyByContact>();
            contact.scoreValue = score;
            contact.birdSplat = splat;
        }
        // The tests expect these counts to rise from 2 to 3 for the sharp and ground hazards after
        // an engine problem is solved.
        controller.sH = new SharpHazard { hazard = sharp, spawnValues = new Vector3(5, 0, 8), hazardCount = 2, spawnWait = 1, waveWait = 4 };
        controller.gH = new GroundHazard { hazard = ground, spawnValues = new Vector3(-9, 0, -2), hazardCount = 2, spawnWait = 1.5f, waveWait = 6 };
        controller.aH = new AirHazard { hazard = bird, spawnValues = new Vector3(-9, 0, 4), hazardCount = 1, spawnWait = 2, waveWait = 10, hazardSound = Sound("Bird Warning") };

        RandomProblemGenerator problems = game.AddComponent<RandomProblemGenerator>();
        problems.problemText = Text("Problem Text");
        problems.rangeStart = 20;
        problems.rangeEnd = 40;

        // The stub camera maps world x and z to the screen around its own x and z, so at (0,10,0)
        // the screen centre (400,300) is the world origin.
        new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 10, 0);

        GameObject player = new GameObject("Player") { tag = "Player" };
        player.AddComponent<Rigidbody>();
        player.AddComponent<Collider>().size = new Vector3(1.2f, 1.2f, 1.2f);
        PilotController pilot = player.AddComponent<PilotController>();
        // The tests expect the pilot to stop at x and z near ±6 when steered into these limits.
        pilot.boundary = new Boundary { xMin = -6, xMax = 6, zMin = -6, zMax = 6 };
        pilot.balloonExplosion = explosion;
        GunnerController gunner = player.AddComponent<GunnerController>();
        gunner.shot = shot;
        // Shots start from the player's own transform, at its centre and with its rotation.
        gunner.shotSpawn = player.transform;
        player.AddComponent<AudioSource>();
        player.AddComponent<DestroyByContact>().balloonExplosion = explosion;
        player.AddComponent<BalloonFXController>().balloonExplosion = explosion;

        // The box is centred on the origin and reaches x ±12 and z ±13. An object whose collider
        // stops overlapping it raises OnTriggerExit on both sides.
        GameObject boundary = new GameObject("Boundary") { tag = "Boundary" };
        boundary.AddComponent<DestroyByBoundary>();
        boundary.AddComponent<Collider>().size = new Vector3(24, 10, 26);
    }

    /// <summary>
    /// Each of these two helpers makes a scene object that holds only a Transform and the named
    /// component.
    /// </summary>
    static GUIText Text(string name) => new GameObject(name).AddComponent<GUIText>();

    static AudioSource Sound(string name) => new GameObject(name).AddComponent<AudioSource>();

    /// <summary>
    /// The Rigidbody lets copies move by their velocity, and the Collider lets them raise trigger
    /// calls.
    /// </summary>
    static GameObject Prefab(string name, string tag, float size)
    {
        GameObject prefab = new GameObject(name, true) { tag = tag };
        prefab.AddComponent<Rigidbody>();
        prefab.AddComponent<Collider>().size = new Vector3(size, size, size);
        return prefab;
    }
}
