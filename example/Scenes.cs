using System;
using SocketIO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the scenes that the game's scripts expect, in code: plain boxes stand in for the art.
/// The tests build their scenes with this same code.
/// </summary>
public static class Scenes
{
    public const float Fila = 2.7258f;
    public const float Columna = 2.995f;
    /// <summary>The x of the twelfth tile of a row, inside the playable strip.</summary>
    public const float StartX = -Columna * 12;
    public static readonly string[] Carreteras = { "carretera1", "carretera2", "carretera3", "carretera4", "carretera5" };

    /// <summary>The server of the online match: SERVER_URL, else the server stand-in on this machine.</summary>
    public static string ServerUrl = Environment.GetEnvironmentVariable("SERVER_URL") ?? "http://127.0.0.1:3000";

    public static void Build(string name)
    {
        switch (name)
        {
            case "Loading":
                Add<Loading>(Make("Loading")).Scene_Name = "Infinite";
                break;
            case "LoadingMultiplayer":
                Add<Loading>(Make("Loading")).Scene_Name = "Multiplayer";
                break;
            case "Infinite":
                Infinite();
                break;
            case "Multiplayer":
                Multiplayer();
                break;
            default:
                throw new ArgumentException("no scene named " + name);
        }
    }

    static GameObject Make(string name, string tag = "Untagged", Transform parent = null, bool active = true)
    {
        GameObject g = new GameObject(name) { tag = tag };
        g.transform.SetParent(parent);
        g.SetActive(active);
        return g;
    }

    static T Add<T>(GameObject g) where T : Component => g.AddComponent<T>();

    static BoxCollider Box(GameObject g, Vector3 center, Vector3 size)
    {
        BoxCollider box = Add<BoxCollider>(g);
        box.center = center;
        box.size = size;
        return box;
    }

    static GameObject At(GameObject g, Vector3 position)
    {
        g.transform.position = position;
        return g;
    }

    static T Asset<T>(string name) where T : UnityEngine.Object, new() => new T { name = name };

    static Text Texto(string name, string text = "", Transform parent = null)
    {
        Text t = Add<Text>(Make(name, parent: parent));
        t.text = text;
        return t;
    }

    static GameObject Prefab(GameObject g)
    {
        EngineHost.MakePrefab(g);
        return g;
    }

    /// <summary>A tile 2.995 by 2.7258 whose top is at its position, with a "default" child box
    /// below that top, so that a hop lands on the tile.</summary>
    static GameObject Tile(string name, string tag = "Untagged")
    {
        GameObject tile = Make(name, tag);
        Box(tile, new Vector3(0, -0.25f, 0), new Vector3(Columna, 0.5f, Fila));
        Box(Make("default", parent: tile.transform), new Vector3(0, -0.75f, 0), new Vector3(Columna, 0.5f, Fila));
        return tile;
    }

    static TypeObjects Tipo(params GameObject[] suelos)
    {
        TypeObjects t = ScriptableObject.CreateInstance<TypeObjects>();
        t.Suelos = suelos;
        return t;
    }

    static GameObject Vehiculo(string name, string tag, Vector3 size)
    {
        GameObject g = Make(name, tag);
        Add<Renderer>(g);
        Box(g, Vector3.zero, size);
        return g;
    }

    /// <summary>A trigger below the tops of the tiles of a row, which the player's box reaches.</summary>
    static void Meta(string tag, int fila)
    {
        Box(At(Make(tag, tag), new Vector3(-35, 0, Fila * fila)), new Vector3(0, -0.3f, 0), new Vector3(80, 0.4f, 1));
    }

    static TexturasVehiculo Texturas()
    {
        TexturasVehiculo t = ScriptableObject.CreateInstance<TexturasVehiculo>();
        t.Colores = new[] { Asset<Material>("red"), Asset<Material>("yellow"), Asset<Material>("blue") };
        return t;
    }

    static GameObject Jugador(string name, Vector3 position)
    {
        GameObject player = At(Make(name, "Player"), position);
        Add<Animator>(player);
        Box(player, new Vector3(0, 0.4f, 0), new Vector3(1, 1.2f, 1));
        Add<PlayerCollision>(player);
        return player;
    }

    static PlayerController Controlador(Camara cam, GameObject player, bool enabled)
    {
        PlayerController pc = Add<PlayerController>(Make("PlayerController"));
        pc.enabled = enabled;
        pc.cam = cam;
        pc.DistanciaCentro = Fila;
        pc.newpos = player.transform.position;
        pc.DieMenu = Make("DieMenu", active: false);
        pc.ScoreTxt = Texto("ScoreTxt", "0", pc.DieMenu.transform);
        pc.ScoreRuntime = Texto("ScoreRuntime", "O");
        pc.BestScoreText = Texto("BestScoreText", "BEST XX");
        pc.zombie1 = Make("zombie1", active: false);
        pc.zombie2 = Make("zombie2", active: false);
        pc.Ticks = new[] { Asset<AudioClip>("tick1"), Asset<AudioClip>("tick2") };
        pc.Aguaclip = Asset<AudioClip>("agua");
        pc.ZombieDeath = Asset<AudioClip>("zombie");
        pc.CocheAtropello = Asset<AudioClip>("atropello");
        return pc;
    }

    static Camara Camara(GameObject player, float offsetZ, bool online)
    {
        Vector3 p = player.transform.position;
        GameObject camera = At(Make("Main Camera"), new Vector3(p.x + 1, 12, p.z + offsetZ));
        Add<Animator>(camera).enabled = false;
        Camara cam = Add<Camara>(camera);
        cam.v = 0.03f;
        cam.online = online;
        cam.offsetZ = online ? offsetZ : 10;
        cam.animCanvasStart = Add<Animator>(Make("Canvas"));
        cam.animCanvasStart.SetBool("Menu", true);
        return cam;
    }

    static void Infinite()
    {
        GameObject grass = Tile("Grass");
        Add<RandomRot>(Make("Flower", parent: grass.transform));
        Prefab(grass);
        GameObject road = Prefab(Tile("Road"));
        GameObject water = Tile("Water", "Agua");
        Add<Water>(water);
        Prefab(water);
        GameObject plot = Tile("ZombiePlot", "Parcelazombie");
        ZombieParcelaSpawner spawner = Add<ZombieParcelaSpawner>(plot);
        spawner.Zombies = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            spawner.Zombies[i] = Make("Zombie", "Zombie", plot.transform, false);
            Box(spawner.Zombies[i], new Vector3(0, 0.75f, 0), new Vector3(2, 1.5f, 2));
            Add<ZombieViewScript>(spawner.Zombies[i]);
        }
        Prefab(plot);
        TypeObjects pasto = Tipo(grass), carretera = Tipo(road), agua = Tipo(water), parcela = Tipo(grass, grass, grass, plot);

        GameObject controller = Make("GameController", "GameController");
        Spawner s = Add<Spawner>(controller);
        s.types = new[] { pasto, carretera, agua, parcela, pasto, carretera, parcela, agua, pasto };
        s.carretera = carretera;
        s.agua = agua;
        s.Coche = Tipo(Prefab(Vehiculo("Car", "Hurt", new Vector3(2.5f, 0.6f, 2))), Prefab(Vehiculo("Truck", "Hurt", new Vector3(2.8f, 0.6f, 2))));
        s.Troncos = Tipo(Prefab(Vehiculo("Log", "Tronco", new Vector3(2.9f, 0.4f, 2.4f))));
        s.texturasVehiculo = Texturas();
        s.Numero_Parcelas_X = 24;
        s.Numero_Parcelas_Z = 50;
        s.Min_Coches = 2;
        s.Max_Coches = 4;
        s.Min_Distancia_Coches = 12;
        s.Max_Distancia_Coches = 18;
        s.Min_Troncos = 3;
        s.Max_Troncos = 5;
        s.Min_Distancia_Troncos = 8;
        s.Max_Distancia_Troncos = 12;

        GameObject player = Jugador("Player", new Vector3(StartX, 0, Fila));
        Camara cam = Camara(player, -6, false);
        Controlador(cam, player, true);
        Meta("Finish", 52);
        Add<GetCamZ>(Make("CamZ")).Cam = cam.gameObject;
        Add<Sombra>(Make("Sombra"));
        Add<Sombra>(Make("Sombra"));
        foreach (string id in new[] { "music", "sounds", "shadows" })
        {
            GameObject button = Make(id + "Button");
            Add<Image>(button);
            OptionButon option = Add<OptionButon>(button);
            option.ID = id;
            option.spritesButon = new[] { Asset<Sprite>(id + " off"), Asset<Sprite>(id + " on") };
        }
        AudioSource music = Add<AudioSource>(Make("MusicPlaying"));
        music.clip = Asset<AudioClip>("theme");
        music.loop = true;
        Add<MusicPlaying>(music.gameObject);
        Screenshot shot = Add<Screenshot>(Make("Screenshot"));
        shot.logo = Make("Logo");
        Add<ZombieAudioController>(Make("ZombieAudioController"));
    }

    static void Multiplayer()
    {
        GameObject grass = Prefab(Tile("Grass"));
        GameObject road = Prefab(Tile("Road"));
        GameObject water = Prefab(Tile("Water", "Agua"));
        TypeObjects pasto = Tipo(grass), carretera = Tipo(road), agua = Tipo(water);
        TypeObjects coches = Tipo(Prefab(Vehiculo("Car", "Hurt", new Vector3(2.5f, 0.6f, 2))), Prefab(Vehiculo("Truck", "Hurt", new Vector3(2.8f, 0.6f, 2))), Prefab(Vehiculo("Bus", "Hurt", new Vector3(3.5f, 0.6f, 2))));
        GameObject log = Vehiculo("Log", "TroncoOnline", new Vector3(2.9f, 0.4f, 2.4f));
        Add<TroncoReset>(log);
        TypeObjects troncos = Tipo(Prefab(log));
        TexturasVehiculo texturas = Texturas();
        GameObject skull = Prefab(Make("calavera"));
        Resources.assets["calavera"] = skull;

        Make("Track", "GameController");
        int[] filasCarretera = { 4, 10, 16, 24, 30 };
        for (int z = -1; z < 40; z++)
        {
            int n = Array.IndexOf(filasCarretera, z);
            TypeObjects tipo = n >= 0 ? carretera : z == 20 ? agua : pasto;
            Suelo fila = new Suelo(tipo.Suelos[0], new Vector3(0, 0, Fila * z), 24, tipo);
            fila.SpawnX();
            if (n >= 0)
            {
                fila.SpawnCar(0, 0, coches, texturas);
                fila.GetBase().name = Carreteras[n];
                fila.GetBase().GetComponent<CarController>().Coche = coches;
            }
            else if (tipo == agua)
            {
                fila.SpawnCar(4, 10, troncos, texturas);
            }
        }

        GameObject player1 = Jugador("Player1", new Vector3(StartX, 0, 0));
        GameObject player2 = Jugador("Player2", new Vector3(StartX, 0, 103.5f));
        Meta("GanaP1", 39);
        Meta("GanaP2", -1);
        Camara cam = Camara(player1, -6, true);
        PlayerController pc = Controlador(cam, player1, false);
        pc.online = true;
        pc.BanderaRoja = Add<banderas>(At(Make("BanderaRoja"), new Vector3(StartX, 0, -Fila)));
        pc.BanderaAzul = Add<banderas>(At(Make("BanderaAzul"), new Vector3(StartX, 0, Fila * 39)));

        onlineManager om = Add<onlineManager>(Make("OnlineManager"));
        pc.OM = om;
        om.socket = Add<SocketIOComponent>(Make("SocketIO"));
        om.socket.url = ServerUrl;
        om.ID = string.Empty;
        om.PlayersInThisRoom = new[] { string.Empty, string.Empty };
        om.AnimStartMenu = Add<Animator>(Make("StartMenu"));
        om.win = Make("win", active: false);
        om.winText = Texto("winText", "YOU WIN", om.win.transform);
        om.LostPanel = Make("LostPanel", active: false);
        om.PC = pc;
        om.UsersOnlineText = Texto("UsersOnlineText");
        om.StartMatchText = Texto("StartMatchText");
        om.SearchingText = Texto("SearchingText");
        om.ButtonText = Texto("ButtonText", "PLAY");
        om.Player1 = player1;
        om.Player2 = player2;
        om.PosPlayer1 = player1.transform.position;
        om.PosPlayer2 = player2.transform.position;
        om.cam = cam;
        om.CorazonesUI = new[] { Make("Corazon1"), Make("Corazon2"), Make("Corazon3") };
    }
}
