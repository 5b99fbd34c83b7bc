using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The single-player game, started and played as the example program does.</summary>
public class GameTests
{
    /// <summary>
    /// Row spacing along z: the spawner test shows row child i at z = F * (i - 1), so child 0 sits
    /// at -F and the player starts on the row at F.
    /// </summary>
    const float F = Scenes.Fila;
    static PlayerController PC => PlayerController.singleton;
    static GameObject Player => PC.player;
    static Transform Rows => GameObject.FindWithTag("GameController").transform;

    public GameTests()
    {
        // PlayerPrefs reloads whenever its file path changes, so a new folder per test means the
        // saved settings, best score and death count all start from zero.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "hopper-tests", Guid.NewGuid().ToString());
    }

    static void Begin()
    {
        Program.Start(false);
        Program.Command("wait 0.1");
    }

    static void Put(Vector3 position)
    {
        // Both the player's transform and the hop target newpos are moved, so that the target the
        // swipe tests read is the spot the player was put on.
        Player.transform.position = position;
        PC.newpos = position;
    }

    /// <summary>
    /// The console is restored in finally even if the action throws, so a failing command cannot
    /// leave later output captured.
    /// </summary>
    internal static string Output(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    [Fact]
    public void LoadingLoadsTheSceneItNames()
    {
        Program.Start(false);
        // Start leaves the game in the Loading scene; only after the first wait does the command
        // reply come from the Infinite scene.
        Assert.Equal("Loading", EngineHost.sceneName);
        Assert.StartsWith("Infinite |", Program.Command("wait 0.1"));
    }

    [Fact]
    public void SpawnerBuildsTheRowsAndCopiesThemOntoBothEnds()
    {
        Begin();
        // Worked example: 51 rows from child 0 at -F to child 50 at 49F.
        Assert.Equal(51, Rows.childCount);
        for (int i = 0; i < Rows.childCount; i++)
        {
            Assert.Equal(F * (i - 1), Rows.GetChild(i).position.z, 3);
        }
        // Row 1 holds its own "default" and "Flower", then the tiles from x -2.995 leftward.
        Transform row = Rows.GetChild(2);
        Assert.Null(row.GetChild(2).Find("default").GetComponent<BoxCollider>());
        Assert.NotNull(row.GetChild(13).Find("default").GetComponent<BoxCollider>());
        Assert.Null(row.GetChild(23).Find("default").GetComponent<BoxCollider>());
        // Before the spawner has had time, no box lies below x -20 at row 56; after 3 s each row
        // from -6 to 62 has one, so rows are copied beyond both ends of the 51 built ones.
        Assert.False(Physics.Raycast(new Vector3(-20, 5, 56 * F), Vector3.down, out RaycastHit _, 10));

        Program.Command("wait 3");
        for (int z = -6; z <= 62; z++)
        {
            Assert.True(Physics.Raycast(new Vector3(-20, 5, z * F), Vector3.down, out RaycastHit _, 10), "row " + z);
        }
        // Row 5, the log row, is copied to row 56 with logs of its own that move.
        GameObject copy = GameObject.FindGameObjectsWithTag("Agua").Single(g => g.transform.parent == null && Math.Abs(g.transform.position.z - 56 * F) < 0.01f);
        CarController river = copy.GetComponent<CarController>();
        Assert.NotEmpty(river.coches);
        // The copy's logs must belong to the copy itself, and a single frame must move the first
        // one.
        Assert.All(river.coches, log => Assert.Same(copy.transform, log.transform.parent));
        float x = river.coches[0].transform.position.x;
        EngineHost.Frame();
        Assert.NotEqual(x, river.coches[0].transform.position.x);
    }

    [Fact]
    public void EachRoadAndWaterRowMovesItsColouredCarsOneWayAndWraps()
    {
        Begin();
        // Rows with no CarController, such as grass, are dropped before the car checks.
        CarController[] rows = Enumerable.Range(0, Rows.childCount).Select(i => Rows.GetChild(i).GetComponent<CarController>()).Where(c => c != null).ToArray();
        Assert.Contains(rows, r => r.coches.Count > 0 && r.coches.All(c => c.tag == "Hurt"));
        Assert.Contains(rows, r => r.coches.Count > 0 && r.coches.All(c => c.tag == "Tronco"));
        float[][] before = rows.Select(r => r.coches.Select(c => c.transform.position.x).ToArray()).ToArray();
        EngineHost.Frame();
        for (int i = 0; i < rows.Length; i++)
        {
            for (int j = 0; j < rows[i].coches.Count; j++)
            {
                GameObject car = rows[i].coches[j];
                Assert.NotNull(car.GetComponent<Renderer>().material);
                Assert.InRange(car.transform.position.x, rows[i].minX, rows[i].maxX);
                float moved = car.transform.position.x - before[i][j];
                // A step of 1 or more means the car wrapped to the other end this frame, so the
                // exact step is not checked. Otherwise it is v * deltaTime with the row's sign,
                // e.g. v = 5 gives 0.1 per frame at the fixed 0.02 s.
                if (Math.Abs(moved) < 1)
                {
                    Assert.Equal((rows[i].derecha ? 1 : -1) * rows[i].v * Time.deltaTime, moved, 3);
                }
            }
        }
        CarController row = rows[0];
        Transform first = row.coches[0].transform;
        // The first car is put 0.01 inside the end it is heading for, so after one frame it must
        // come out within 1 unit of the opposite end.
        first.position = new Vector3(row.derecha ? row.maxX - 0.01f : row.minX + 0.01f, first.position.y, first.position.z);
        EngineHost.Frame();
        Assert.InRange(first.position.x, row.derecha ? row.minX : row.maxX - 1, row.derecha ? row.minX + 1 : row.maxX);
    }

    [Fact]
    public void PlayClosesTheMenuAndTheCameraThatPassesThePlayerKillsIt()
    {
        Begin();
        Transform cam = PC.cam.transform;
        float z = cam.position.z;
        Program.Command("play");
        Assert.False(PC.cam.animCanvasStart.bools["Menu"]);
        Program.Command("wait 1");
        Assert.True(cam.position.z > z + 1);
        Assert.False(PC.muerto);

        // The camera is moved 0.5 past the point where its offset reaches the player's z, which
        // must kill the player within 0.1 s.
        cam.position = new Vector3(cam.position.x, cam.position.y, Player.transform.position.z + PC.cam.offsetZ + 0.5f);
        Program.Command("wait 0.1");
        Assert.True(PC.muerto);
        Assert.True(PC.zombie1.activeSelf && PC.zombie2.activeSelf);
        Assert.True(cam.GetComponent<Animator>().enabled);
        Assert.True(PC.DieMenu.activeSelf);
    }

    [Fact]
    public void SwipesHopOneTileAndTheBestScoreIsKept()
    {
        Begin();
        Program.Command("play");
        // Sounds are off by default, so the first hop prints nothing; it moves the target from F
        // to 2F and already saves a best score of 1.
        Assert.DoesNotContain("sound:", Output(() => Program.Command("w")));
        Assert.Equal(2 * F, PC.newpos.z, 3);
        Assert.Equal(1, PlayerPrefs.GetInt("BestScore"));
        Program.Command("a");
        Assert.Equal(Scenes.StartX - Scenes.Columna, PC.newpos.x, 3);
        Program.Command("d");
        Assert.Equal(Scenes.StartX, PC.newpos.x, 3);
        Program.Command("s");
        Assert.Equal(F, PC.newpos.z, 3);
        Program.Command("sounds");
        Assert.Contains("sound: tick", Output(() => Program.Command("t")));
        Assert.Equal(2 * F, PC.newpos.z, 3);
        // Going back with s and forward again with t returns to 2F without raising the score, so
        // only a row not reached before counts; the next w makes it 2.
        Assert.Equal(1, PC.Score);
        Program.Command("w");
        Assert.Equal("2", PC.ScoreRuntime.text);
        Assert.Equal(2, PlayerPrefs.GetInt("BestScore"));

        PlayerPrefs.SetInt("BestScore", 10);
        // Restarting keeps the same data folder, so the best score set just above is still read.
        Begin();
        Assert.Equal("BEST 1O", PC.BestScoreText.text);
    }

    [Fact]
    public void WaterCarsZombiesAndTheEdgeEachKillOnce()
    {
        // Four ways of dying, each run after a fresh restart: hopping onto the fourth row after
        // every log has been pushed to x -70, moving a car onto the player, putting the player on
        // a zombie, and putting the player at x -9 past the edge.
        Action[] kills =
        {
            () =>
            {
                Program.Command("w");
                Program.Command("w");
                Program.Command("w");
                foreach (GameObject log in GameObject.FindGameObjectsWithTag("Tronco"))
                {
                    log.transform.position = new Vector3(-70, log.transform.position.y, log.transform.position.z);
                }
                Program.Command("w");
            },
            () => GameObject.FindWithTag("Hurt").transform.position = Player.transform.position,
            () => Put(GameObject.FindWithTag("Zombie").transform.position),
            () => Put(new Vector3(-9, 0, F)),
        };
        for (int i = 0; i < kills.Length; i++)
        {
            Begin();
            Program.Command("play");
            kills[i]();
            Program.Command("wait 1");
            Assert.True(PC.muerto);
            Assert.True(PC.DieMenu.activeSelf);
            Assert.Equal(PC.Score.ToString(), PC.ScoreTxt.text);
            Vector3 target = PC.newpos;
            // After death a swipe must leave the hop target unchanged.
            Program.Command("a");
            Assert.Equal(target, PC.newpos);
            // The death counter in PlayerPrefs survives the restarts, so it reads i + 1 after the
            // i-th kill.
            Assert.Equal(i + 1, PlayerPrefs.GetInt("muerto"));
        }
    }

    [Fact]
    public void APlayerOnALogMovesWithIt()
    {
        Begin();
        Program.Command("play");
        Program.Command("w");
        Program.Command("w");
        Program.Command("w");
        // After three hops the player is at 4F, so the next hop lands on row child 6 at 5F. Its
        // first log is put in the player's column so that the hop lands on it.
        Transform log = Rows.GetChild(6).GetComponent<CarController>().coches[0].transform;
        log.position = new Vector3(Scenes.StartX, log.position.y, log.position.z);
        Program.Command("w");
        Assert.Equal("Tronco", PC.LastTouch.tag);
        float x = Player.transform.position.x;
        Program.Command("wait 1");
        // Riding the log, the player stays within 0.2 of the log's x and still travels more than 1
        // unit in a second.
        Assert.InRange(Math.Abs(PC.LastTouch.transform.position.x - Player.transform.position.x), 0, 0.2f);
        Assert.True(Math.Abs(Player.transform.position.x - x) > 1);
        Assert.False(PC.muerto);
    }

    [Fact]
    public void TheFinishWrapsThePlayerAndTheCameraToTheStart()
    {
        Begin();
        // The 3 s wait lets the end copies be built. The player is put on row 51F with the camera
        // 6 behind, so the next hop to 52F must wrap both of them back near the start.
        Program.Command("wait 3");
        Program.Command("play");
        Put(new Vector3(Scenes.StartX, 0, 51 * F));
        Transform cam = PC.cam.transform;
        cam.position = new Vector3(cam.position.x, cam.position.y, 51 * F - 6);
        Program.Command("w");
        Assert.Equal(F, PC.newpos.z, 3);
        Assert.InRange(Player.transform.position.z, 0, 2 * F);
        Assert.InRange(Player.transform.position.z - cam.position.z, 5, 6 + F);
    }

    [Fact]
    public void OptionButtonsFlipTheirSettingSpriteMusicAndShadows()
    {
        Begin();
        AudioSource music = GameObject.Find("MusicPlaying").GetComponent<AudioSource>();
        // The shadow object exists only once shadows are on and the scene is loaded again, as
        // checked at the end.
        Assert.Null(GameObject.Find("Sombra"));
        foreach (string id in new[] { "music", "sounds", "shadows" })
        {
            // Each button's sprite 0 shows the setting off and sprite 1 shows it on. Pressing the
            // button saves 1 under the same id.
            OptionButon button = GameObject.Find(id + "Button").GetComponent<OptionButon>();
            Assert.Same(button.spritesButon[0], button.GetComponent<Image>().sprite);
            Program.Command(id);
            Assert.Equal(1, PlayerPrefs.GetInt(id));
            Assert.Same(button.spritesButon[1], button.GetComponent<Image>().sprite);
        }
        Assert.True(music.isPlaying);
        // A second press of music saves 0 and stops the music that the first press started.
        Program.Command("music");
        Assert.Equal(0, PlayerPrefs.GetInt("music"));
        Assert.False(music.isPlaying);

        Begin();
        Assert.NotNull(GameObject.Find("Sombra"));
    }

    [Fact]
    public void ShareWritesTheScreenshotAndSharesIt()
    {
        Begin();
        string shared = Output(() => Program.Command("share"));
        Assert.DoesNotContain("share: missing", shared);
        string file = shared.Split("share: ")[1].Split(" | ")[0];
        Assert.Equal(Application.persistentDataPath, Path.GetDirectoryName(file));
        Assert.True(File.Exists(file));
        Assert.Contains("Do you think you can outdo me?", shared);
    }

    [Fact]
    public void EachPlotShowsOneZombieThatTurnsToThePlayer()
    {
        Begin();
        GameObject[] plots = GameObject.FindGameObjectsWithTag("Parcelazombie");
        Assert.NotEmpty(plots);
        // Every zombie plot must have exactly one of its zombies active.
        Assert.All(plots, p => Assert.Single(p.GetComponent<ZombieParcelaSpawner>().Zombies, z => z.activeSelf));
        Transform zombie = GameObject.FindWithTag("Zombie").transform;
        // With the player 1.2 to the +x side, after 1 s the zombie's forward must point almost
        // fully along +x.
        Put(zombie.position + new Vector3(1.2f, 0, 0));
        Program.Command("wait 1");
        Assert.True((zombie.rotation * Vector3.forward).x > 0.9f);

        ZombieAudioController audio = GameObject.Find("ZombieAudioController").GetComponent<ZombieAudioController>();
        // The audio controller has no list of spawners at first; after 10 s it holds one for every
        // plot.
        Assert.Null(audio.zombieParcelaSpawners);
        Program.Command("wait 10");
        Assert.Equal(GameObject.FindGameObjectsWithTag("Parcelazombie").Length, audio.zombieParcelaSpawners.Length);
    }

    [Fact]
    public void CamZFollowsTheCameraFlowersRollAndWaterPicksADirection()
    {
        Begin();
        Program.Command("play");
        Program.Command("wait 1");
        Assert.Equal(PC.cam.transform.position.z, GameObject.Find("CamZ").transform.position.z, 3);
        Transform row = Rows.GetChild(0);
        // The z component of each flower's rotation quaternion stands for its roll; more than 10
        // distinct values on row 0 shows the rolls are not all the same.
        float[] rolls = Enumerable.Range(0, row.childCount).Select(i => row.GetChild(i).Find("Flower")).Where(f => f != null).Select(f => f.rotation.z).ToArray();
        Assert.True(rolls.Distinct().Count() > 10);
        float[] directions = GameObject.FindGameObjectsWithTag("Agua").Select(g => g.GetComponent<Water>().direccion).ToArray();
        // Water rows pick a direction of only -10 or 10, and both must occur among them.
        Assert.Equal(new float[] { -10, 10 }, directions.Distinct().OrderBy(d => d));
    }
}
