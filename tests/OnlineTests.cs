/*
 * Runs end-to-end tests of the online match: a fixture starts a Node socket.io server script on a
 * free loopback port, a second socket.io client plays the opposing player, and each test drives
 * the game through Program commands while checking onlineManager and PlayerController state. Until
 * polls a condition by issuing "wait 0.1" commands, so game time only advances while a test waits.
 * MatchAsHost and MatchAsGuest order the two connections so that the game either opens the room or
 * joins the rival's room. xUnit builds one Server for the test class and kills its process when
 * the class is done.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>Starts the game-server stand-in on a free port of this machine.</summary>
public sealed class Server : IDisposable
{
    public readonly string Url;
    readonly Process node;

    public Server()
    {
        // Binding port 0 lets the operating system choose a free port; the listener is stopped at
        // once so the Node process can bind that same port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        string dir = AppContext.BaseDirectory;
        // Walks up from the test output directory until one contains stubs/server/server.js; if no
        // parent does, GetDirectoryName ends at null and Path.Combine throws.
        while (!File.Exists(Path.Combine(dir, "stubs", "server", "server.js")))
        {
            dir = Path.GetDirectoryName(dir);
        }
        ProcessStartInfo start = new ProcessStartInfo("node", Path.Combine(dir, "stubs", "server", "server.js")) { RedirectStandardOutput = true };
        start.Environment["PORT"] = port.ToString();
        node = Process.Start(start);
        // Blocks until the server prints its first line, taken as the sign that it is listening;
        // the text itself is ignored.
        node.StandardOutput.ReadLine();
        Url = "http://127.0.0.1:" + port;
    }

    public void Dispose()
    {
        node.Kill();
    }
}

/// <summary>The other player: a plain socket.io client.</summary>
public sealed class Rival : IDisposable
{
    readonly SocketIOClient.SocketIO socket;
    /// <summary>
    /// Socket handlers add to this queue while a test reads it; enumerating a ConcurrentQueue works
    /// on a snapshot, so All is safe to call during play.
    /// </summary>
    readonly ConcurrentQueue<(string name, JsonElement data)> received = new ConcurrentQueue<(string, JsonElement)>();

    public Rival(string url)
    {
        socket = new SocketIOClient.SocketIO(new Uri(url));
        socket.OnAny((name, context) =>
        {
            // The raw text is parsed as a JSON array; its second element is kept as the event
            // data, or default (ValueKind Undefined) when the array has only one element.
            JsonElement args = JsonDocument.Parse(context.RawText).RootElement;
            received.Enqueue((name, args.GetArrayLength() > 1 ? args[1] : default));
            return Task.CompletedTask;
        });
        // The constructor returns only once connected, so the rival can emit right away.
        socket.ConnectAsync().Wait();
    }

    public string Id => socket.Id;

    public void Emit(string name, params object[] args)
    {
        socket.EmitAsync(name, args).Wait();
    }

    /// <summary>
    /// Returns every payload received so far under that name, in arrival order, including ones from
    /// earlier in the same test.
    /// </summary>
    public JsonElement[] All(string name) => received.Where(e => e.name == name).Select(e => e.data).ToArray();

    /// <summary>Plays the game until this player has received the event.</summary>
    public JsonElement Wait(string name, Func<JsonElement, bool> match = null)
    {
        // A null match accepts any event; Until advances the game meanwhile, and the first
        // matching event is returned, even if it arrived before the call.
        OnlineTests.Until(() => All(name).Any(match ?? (_ => true)));
        return All(name).First(match ?? (_ => true));
    }

    public void Dispose()
    {
        socket.DisconnectAsync().Wait();
    }
}

/// <summary>The online match, each test against the server stand-in and a plain client.</summary>
public class OnlineTests : IClassFixture<Server>
{
    const float F = Scenes.Fila;
    readonly Server server;
    static PlayerController PC => PlayerController.singleton;
    static onlineManager OM => PC.OM;

    public OnlineTests(Server server)
    {
        this.server = server;
        // Each test instance gets a fresh directory named by a new GUID, so files one test writes
        // there are absent in the next.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "hopper-tests", Guid.NewGuid().ToString());
    }

    internal static void Until(Func<bool> done)
    {
        // At most 50 rounds of 0.1 seconds, about 5 seconds of game time; the final assert turns a
        // timeout into a test failure.
        for (int i = 0; i < 50 && !done(); i++)
        {
            Program.Command("wait 0.1");
        }
        Assert.True(done());
    }

    void Connect(string url = null)
    {
        Program.Start(true, url ?? server.Url);
        // With an explicit url only the controller's existence is awaited, since an unreachable
        // address never yields an ID.
        Until(() => PC && (url != null || OM.ID != string.Empty));
    }

    Rival MatchAsHost()
    {
        Connect();
        Program.Command("search");
        // The game searches first and finds no room, so it becomes host; only then does the rival
        // ask for rooms and join, and the match has begun once the controller is enabled.
        Until(() => OM.Host);
        Rival rival = new Rival(server.Url);
        rival.Emit("GetRooms");
        Until(() => PC.enabled);
        return rival;
    }

    Rival MatchAsGuest(Action beforeStart = null)
    {
        Connect();
        Rival rival = new Rival(server.Url);
        rival.Emit("GetRooms");
        // The rival opens the room first, so the later search puts the game in the second slot;
        // beforeStart runs before StartMatchInRoom, letting a test change the scene before the
        // countdown.
        rival.Wait("Host");
        Program.Command("search");
        Until(() => OM.PlayersInThisRoom[1] == OM.ID);
        beforeStart?.Invoke();
        rival.Emit("StartMatchInRoom", rival.Id);
        return rival;
    }

    [Fact]
    public void ConnectingSetsTheIdAndShowsTheUsersOnline()
    {
        Connect();
        Assert.NotEmpty(OM.ID);
        // The count must be at least 1 with no leading zero.
        Assert.Matches("THERE ARE <COLOR=#FFA53C>[1-9][0-9]*</color> USERS ONLINE", OM.UsersOnlineText.text);
    }

    [Fact]
    public void SearchTogglesTheSearchAndTellsWhenThereIsNoConnection()
    {
        // Nothing listens on loopback port 9, so the search reports a connection error; the second
        // search cancels it.
        Connect("http://127.0.0.1:9");
        Program.Command("search");
        Assert.StartsWith("CONNECTION ERROR TRYING TO CONNECT", OM.SearchingText.text);
        Assert.Equal("CANCEL", OM.ButtonText.text);
        Program.Command("search");
        Assert.False(OM.isSearching);
        Assert.Equal("PLAY", OM.ButtonText.text);

        Connect();
        Program.Command("search");
        Assert.StartsWith("SEARCHING FOR PLAYERS", OM.SearchingText.text);
        // Toggles the search off again so no search is left pending.
        Program.Command("search");
    }

    [Fact]
    public void PairedPlayersCountDownResetTheLogsAndTheGuestIsMirrored()
    {
        Vector3[] starts = null;
        GameObject[] logs = null;
        using Rival rival = MatchAsGuest(() =>
        {
            logs = GameObject.FindGameObjectsWithTag("TroncoOnline");
            logs[0].transform.parent.GetComponent<CarController>().comenzado = false;
            starts = logs.Select(l =>
            {
                // Each log's reset position is recorded, then the log is moved 7 units along x, so
                // the later equality shows that the match start put every log back.
                l.SendMessage("ResetPos", SendMessageOptions.RequireReceiver);
                Vector3 start = l.transform.position;
                l.transform.position = start + new Vector3(7, 0, 0);
                return start;
            }).ToArray();
        });
        string seen = "";
        Until(() =>
        {
            // The text is sampled at every poll, so the regex checks that 3, 2, 1 and YA appeared
            // in that order.
            seen += OM.StartMatchText.text + " ";
            return PC.enabled && OM.StartMatchText.text == string.Empty;
        });
        Assert.Matches("3 .*2 .*1 .*YA", seen);
        Assert.Equal(starts, logs.Select(l => l.transform.position));
        // The guest's view is mirrored: offset -1 and a camera looking down negative z.
        Assert.Equal(-1, OM.cam.offsetX);
        Assert.Equal("Player2", PC.player.name);
        Assert.True((OM.cam.transform.rotation * Vector3.forward).z < -0.9f);
    }

    [Fact]
    public void HopsAreSentAndTheOtherAvatarFollows()
    {
        using Rival rival = MatchAsGuest();
        Until(() => PC.enabled);
        Program.Command("w");
        // One "w" hop moves the target to 37 F on z, to two decimals, and the rival receives a
        // SetPos carrying this game's ID.
        Assert.Equal(37 * F, PC.newpos.z, 2);
        JsonElement pos = rival.Wait("SetPos", e => e.GetProperty("id").GetString() == OM.ID);
        Assert.Equal(37 * F, pos.GetProperty("z").GetSingle(), 2);

        // rot 90 should turn the other avatar to face positive x while it moves to z = F.
        rival.Emit("UpdatePos", new { x = Scenes.StartX, y = 0, z = F, rot = 90, anim = "Jump" });
        Until(() => Math.Abs(OM.Player1.transform.position.z - F) < 0.05f);
        Assert.True((OM.Player1.transform.rotation * Vector3.forward).x > 0.9f);
    }

    [Fact]
    public void SpawnCarsFillsTheNamedRoads()
    {
        using Rival rival = MatchAsGuest();
        Until(() => PC.enabled);
        JsonElement[] roads = rival.All("spawncars");
        // One spawncars event arrives for each road in Scenes.Carreteras, and each event names the
        // road's GameObject in "carretera".
        Assert.Equal(Scenes.Carreteras.Length, roads.Length);
        foreach (JsonElement road in roads)
        {
            CarController row = GameObject.Find(road.GetProperty("carretera").GetString()).GetComponent<CarController>();
            Assert.Equal(road.GetProperty("distancia").GetSingle(), row.distancia);
            Assert.Equal(road.GetProperty("velocidad").GetSingle(), row.v);
            Assert.Equal(road.GetProperty("dir").GetInt32() == 1, row.derecha);
            Assert.Equal(4, row.coches.Count);
        }
        // Only Player2, the guest's own avatar, carries PlayerCollision.
        Assert.Null(OM.Player1.GetComponent<PlayerCollision>());
        Assert.NotNull(OM.Player2.GetComponent<PlayerCollision>());
    }

    [Fact]
    public void DeathsCostHeartsAndTheLastOneLosesTheMatch()
    {
        using Rival rival = MatchAsHost();
        GameObject[] cars = GameObject.FindGameObjectsWithTag("Hurt");
        // Placing a Hurt-tagged car on the host's avatar kills it.
        cars[0].transform.position = OM.Player1.transform.position;
        Until(() => PC.muerto && PC.DieMenu.activeSelf);
        JsonElement skull = rival.Wait("Instantiate");
        Assert.Equal("calavera", skull.GetProperty("nombre").GetString());
        Until(() => GameObject.Find("calavera(Clone)"));

        // Continuing costs one heart, hides the first heart icon and returns the player to z = 0.
        Program.Command("continue");
        Assert.Equal(2, OM.corazones);
        Assert.False(OM.CorazonesUI[0].activeSelf);
        Assert.False(PC.muerto || PC.DieMenu.activeSelf);
        Assert.Equal(0, OM.Player1.transform.position.z, 2);

        // With hearts forced to zero, the next death loses the match, and the rival receives "won"
        // with its own ID.
        OM.corazones = 0;
        cars[1].transform.position = OM.Player1.transform.position;
        Until(() => OM.LostPanel.activeSelf);
        Assert.Equal(rival.Id, rival.Wait("won").GetProperty("data").GetString());
    }

    [Fact]
    public void ThreeGoalsWinTheMatch()
    {
        using Rival rival = MatchAsHost();
        for (int goal = 1; goal <= 3; goal++)
        {
            // Placing the avatar on GanaP1 scores a goal that one wait step registers; after each
            // goal the avatar is back at z = 0.
            OM.Player1.transform.position = GameObject.Find("GanaP1").transform.position;
            Program.Command("wait 0.1");
            Assert.Equal(goal, OM.wins);
            Assert.Equal(0, OM.Player1.transform.position.z, 2);
        }
        Assert.False(PC.BanderaAzul.gameObject.activeSelf);
        Assert.True(OM.win.activeSelf);
        Assert.Equal(rival.Id, rival.Wait("lost").GetProperty("data").GetString());
    }

    [Fact]
    public void TheOtherPlayersEndShowsThisPlayersPanel()
    {
        using Rival rival = MatchAsHost();
        // Both end events come from the rival and name this game's player.
        rival.Emit("lose", OM.ID);
        Until(() => OM.LostPanel.activeSelf);
        rival.Emit("win", OM.ID);
        Until(() => OM.win.activeSelf);
        Assert.False(PC.enabled);
    }

    [Fact]
    public void ADisconnectedRivalLeavesTheWin()
    {
        // No using here, since the test disposes the rival itself to trigger the disconnect.
        Rival rival = MatchAsHost();
        rival.Dispose();
        Until(() => OM.win.activeSelf);
        Assert.Equal("THE OTHER PLAYER DISCONNECTED", OM.winText.text);
    }

    [Fact]
    public void ExitGivesCoinsAndReturnsToTheLoadingScene()
    {
        Connect();
        // The old manager is kept so that Unity's overloaded == can show it was destroyed when the
        // scene reloaded.
        onlineManager before = OM;
        Program.Command("exit");
        Assert.Equal(10, PlayerPrefs.GetInt("coins"));
        Assert.True(before == null);
        Until(() => PC && OM.ID != string.Empty);
        Program.Command("lostexit");
        // After lostexit the coin count is still 10, so that path adds no coins.
        Assert.Equal(10, PlayerPrefs.GetInt("coins"));
        Assert.Equal("Multiplayer", EngineHost.sceneName);
    }
}
