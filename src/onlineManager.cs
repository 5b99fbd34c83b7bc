/*
 * Runs a two-player online match over Socket.IO. Start registers handlers for server events.
 * GetRooms starts and cancels matchmaking, and the ID, Host and AddToRoom events fill in this
 * client's identity and the two room slots. Once both slots are filled, the host's Update emits
 * StartMatchInRoom, and countdown enables the PlayerController. During play, UpdatePos sends the
 * local player's position. SetPos stores the opponent's position and yaw, and Update eases the
 * opposite figure toward them. Win and loss are sent as events addressed to the opponent's id.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using SocketIO;
using Random = UnityEngine.Random;
using DG.Tweening;

public class onlineManager : MonoBehaviour
{

    public SocketIOComponent socket;
    /// <summary>
    /// This is the id sent by the server's ID event. Handlers compare it against payload fields to
    /// decide whether an event is meant for this client.
    /// </summary>
    public string ID;
    /// <summary>
    /// True when the local player is Player1. It decides which figure is remote, which room slot
    /// holds the opponent and, in countdown, whether the camera's x offset is mirrored.
    /// </summary>
    public bool Host;
    bool playing;

    public Animator AnimStartMenu;
    public GameObject win;
    public Text winText;
    public PlayerController PC;
    public int UsersOnline;
    public Text UsersOnlineText;
    public Text StartMatchText;
    public GameObject Player1;
    public GameObject Player2;
    /// <summary>
    /// These are the targets that Update eases the remote figure toward, and SetPos overwrites
    /// them. Their values when Start runs are also kept as the respawn positions.
    /// </summary>
    public Vector3 PosPlayer1;
    public Vector3 PosPlayer2;

    Vector3 StartPosP1;
    Vector3 StartPosP2;

    Animator player1Anim;
    Animator player2Anim;

    /// <summary>
    /// Slot 0 is the room key that Instantiate and spawncars events are matched against, and
    /// SetHost puts the host's ID there. Slot 1 holds the second player's id.
    /// </summary>
    public string[] PlayersInThisRoom = new string[2];

    /// <summary>
    /// This is the target yaw for the remote figure. SetPos sets it from the rot field, and
    /// StartMatch sets it to 180.
    /// </summary>
    float grados;

    public Camara cam;
    public GameObject[] CorazonesUI;

    /// <summary>
    /// Counts the lives left. MuertoPJ decrements it, and OnRestartPos respawns only while it is
    /// above zero.
    /// </summary>
    public int corazones = 3;

    public Text SearchingText;
    public Text ButtonText;
    public bool isSearching;
    Coroutine loadingtextCoroutine;
    public int wins;

    public GameObject LostPanel;
    public CarController CC;

    public GameObject[] troncos;


    // Start is called before the first frame update

    void Start()
    {
        player1Anim = Player1.GetComponent<Animator>();
        player2Anim = Player2.GetComponent<Animator>();
        troncos = GameObject.FindGameObjectsWithTag("TroncoOnline");

        StartPosP1 = PosPlayer1;
        StartPosP2 = PosPlayer2;

        // Each server event name maps to one handler. Most handlers then filter the payload by
        // this client's ID or by the room key in slot 0.
        socket.On("ID", SetID);
        socket.On("Host", SetHost);
        socket.On("AddToRoom", AddToRoom);

        socket.On("ForceWin", ForceWin);

        socket.On("SetPos", SetPos);

        socket.On("StartMatch", OnStartMatch);

        socket.On("online", OnViewUsers);

        socket.On("lost", OnLost);
        socket.On("won", OnWin);

        socket.On("Instantiate", OnInstantiateObject);

        socket.On("spawncars", OnSpawnCars);

    }

    void OnSpawnCars(SocketIOEvent msg)
    {
        // Only this room's event is used. The remote figure's PlayerCollision is destroyed, so its
        // trigger hits no longer reach PlayerController. The named road's CarController then gets
        // distance, speed and direction (a dir of 0 means derecha is false), and it spawns the
        // cars given in coche1 through coche4.
        if (msg.data.GetField("id").str == PlayersInThisRoom[0])
        {
            if (Host)
            {
                Destroy(Player2.GetComponent<PlayerCollision>());
            }
            else
            {
                Destroy(Player1.GetComponent<PlayerCollision>());
            }
            CC = GameObject.Find(msg.data.GetField("carretera").str).GetComponent<CarController>();
            CC.distancia = msg.data.GetField("distancia").f;
            CC.v = msg.data.GetField("velocidad").f;
            CC.derecha = int.Parse(msg.data.GetField("dir").ToString()) == 0 ? false : true;
            for (int i = 1; i < 5; i++)
            {
                CC.SpawnCar(int.Parse(msg.data.GetField("coche" + i).ToString()));
            }
        }
    }

    /// <summary>
    /// Teleports the local player to its start position and keeps PC.newpos in step with it. It
    /// then broadcasts the reset with the player's facing (0 for the host, 180 for the guest) and
    /// the Jump animation. Nothing happens once lives reach zero.
    /// </summary>
    public void OnRestartPos()
    {
        if (Host)
        {
            if (corazones > 0)
            {
                Player1.transform.position = StartPosP1;
                PC.newpos = StartPosP1;
                UpdatePos(StartPosP1, 0, "Jump");
            }
        }
        else
        {
            if (corazones > 0)
            {
                Player2.transform.position = StartPosP2;
                PC.newpos = StartPosP2;
                UpdatePos(StartPosP2, 180, "Jump");
            }
        }
    }



    void OnInstantiateObject(SocketIOEvent msg)
    {
        // Loads a prefab from Resources by the name that was sent and spawns it at the position
        // that was sent.
        if (msg.data.GetField("room").str == PlayersInThisRoom[0])
        {
            GameObject ObjectToInstantiate = Resources.Load<GameObject>(msg.data.GetField("nombre").str);
            Vector3 pos = new Vector3(msg.data.GetField("posx").f, msg.data.GetField("posy").f, msg.data.GetField("posz").f);
            Instantiate(ObjectToInstantiate, pos, Quaternion.identity);
        }
    }

    /// <summary>
    /// Sends a prefab name and position tagged with this room's key. Receivers spawn the object in
    /// OnInstantiateObject.
    /// </summary>
    public void InstantiateOnNetwork(string ObjectName, Vector3 pos)
    {
        JSONObject data = new JSONObject();
        data.AddField("room", PlayersInThisRoom[0]);
        data.AddField("nombre", ObjectName);
        data.AddField("posx", pos.x);
        data.AddField("posy", pos.y);
        data.AddField("posz", pos.z);
        socket.Emit("InstantiateObject", data);
    }

    /// <summary>
    /// Handles a local victory. It shows the win panel, stops input and emits lose with the
    /// opponent's id, which is slot 1 for the host and slot 0 for the guest.
    /// </summary>
    public void OnWinByGame()
    {
        win.SetActive(true);

        PC.enabled = false;
        if (Host)
        {
            socket.Emit("lose", JSONObject.StringObject(PlayersInThisRoom[1]));
        }
        else
        {
            socket.Emit("lose", JSONObject.StringObject(PlayersInThisRoom[0]));
        }

    }

    /// <summary>
    /// Mirrors OnWinByGame: the losing client emits win with the opponent's id.
    /// </summary>
    public void OnLostByDie()
    {
        LostPanel.SetActive(true);
        PC.enabled = false;

        if (Host)
        {
            socket.Emit("win", JSONObject.StringObject(PlayersInThisRoom[1]));
        }
        else
        {
            socket.Emit("win", JSONObject.StringObject(PlayersInThisRoom[0]));
        }
    }


    /// <summary>
    /// Acts only when the data field names this client. The lost handler below follows the same
    /// rule.
    /// </summary>
    void OnWin(SocketIOEvent msg)
    {
        if (msg.data.GetField("data").str == ID)
        {
            win.SetActive(true);

            PC.enabled = false;
        }
    }

    void OnLost(SocketIOEvent msg)
    {
        if (msg.data.GetField("data").str == ID)
        {
            LostPanel.SetActive(true);

            PC.enabled = false;
        }
    }

    void OnViewUsers(SocketIOEvent msg)
    {
        // The online count replaces the only X in the template string.
        UsersOnlineText.text = "THERE ARE <COLOR=#FFA53C>X</color> USERS ONLINE".Replace("X", msg.data.GetField("online").ToString());
    }

    public void OnLostExitButton()
    {
        socket.Close();
        SceneManager.LoadScene("LoadingMultiplayer");
    }

    /// <summary>
    /// Adds 10 coins to the stored total before leaving. OnLostExitButton leaves without this
    /// reward.
    /// </summary>
    public void OnExitButton()
    {
        socket.Close();
        PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") + 10);
        SceneManager.LoadScene("LoadingMultiplayer");
    }

    void OnStartMatch(SocketIOEvent msg)
    {
        // Runs the countdown when the payload names this client and sets the remote figure's
        // target yaw to 180.
        if (msg.data.GetField("StartMatch").str == ID)
        {
            StartCoroutine(countdown());
            grados = 180;
        }
    }

    /// <summary>
    /// Resets every TroncoOnline object and, for the guest, negates the camera's offsetX. It then
    /// shows 3, 2 and 1 one second apart. At YA it enables PlayerController and starts the camera,
    /// and it clears the text a second later. On the guest, each run negates offsetX again, so a
    /// second run restores the original sign.
    /// </summary>
    IEnumerator countdown()
    {
        for (int i = 0; i < troncos.Length; i++)
        {
            troncos[i].SendMessage("ResetPos", SendMessageOptions.DontRequireReceiver);
        }
        if (!Host)
        {
            cam.offsetX = -cam.offsetX;
        }
        AnimStartMenu.SetTrigger("button");
        StartMatchText.text = "3";
        yield return new WaitForSeconds(1);
        StartMatchText.text = "2";
        yield return new WaitForSeconds(1);
        StartMatchText.text = "1";
        yield return new WaitForSeconds(1);
        StartMatchText.text = "YA";
        PC.enabled = true;
        cam.Play();
        yield return new WaitForSeconds(1);
        StartMatchText.text = string.Empty;
        StopCoroutine(countdown());

    }


    /// <summary>
    /// Only updates from the opponent are accepted. The host takes slot 1's id into Player2's
    /// target, and the guest takes slot 0's id into Player1's target. The anim field is fired as an
    /// Animator trigger, and rot becomes the target yaw.
    /// </summary>
    void SetPos(SocketIOEvent pos)
    {
        if (Host)
        {
            if (pos.data.GetField("id").str == PlayersInThisRoom[1])
            {
                PosPlayer2 = new Vector3(pos.data.GetField("x").f, pos.data.GetField("y").f, pos.data.GetField("z").f);
                player2Anim.SetTrigger(pos.data.GetField("anim").str);
                grados = pos.data.GetField("rot").f;
            }
        }
        else if (pos.data.GetField("id").str == PlayersInThisRoom[0])
        {
            PosPlayer1 = new Vector3(pos.data.GetField("x").f, pos.data.GetField("y").f, pos.data.GetField("z").f);
            player1Anim.SetTrigger(pos.data.GetField("anim").str);
            grados = pos.data.GetField("rot").f;

        }

    }

    public void MuertoPJ()
    {
        // Respawns before the decrement, so OnRestartPos still sees the count from before this
        // death. For example, with 1 life left the player respawns and the count then drops to 0.
        OnRestartPos();

        corazones--;

        // Heart icons are set for each remaining count from 0 to 3. Any other count leaves them
        // unchanged.
        if (corazones == 3)
        {
            CorazonesUI[0].SetActive(true);
            CorazonesUI[1].SetActive(true);
            CorazonesUI[2].SetActive(true);
        }
        if (corazones == 2)
        {
            CorazonesUI[0].SetActive(false);
            CorazonesUI[1].SetActive(true);
            CorazonesUI[2].SetActive(true);
        }
        if (corazones == 1)
        {
            CorazonesUI[0].SetActive(false);
            CorazonesUI[1].SetActive(true);
            CorazonesUI[2].SetActive(false);
        }
        if (corazones == 0)
        {
            CorazonesUI[0].SetActive(false);
            CorazonesUI[1].SetActive(false);
            CorazonesUI[2].SetActive(false);
        }

        // Clears the controller's dead flag and hides its death menu so that play can continue.
        PC.muerto = false;
        PC.DieMenu.SetActive(false);
    }

    void SetID(SocketIOEvent id)
    {
        ID = id.data.GetField("id").str;
    }

    void AddToRoom(SocketIOEvent id)
    {
        // The AddToRoom array holds two ids. If slot 0 already matches the first id, only slot 1
        // is filled in. Otherwise both slots are overwritten.
        if (PlayersInThisRoom[0] == id.data.GetField("AddToRoom")[0].str)
        {
            PlayersInThisRoom[1] = id.data.GetField("AddToRoom")[1].str;
        }
        else
        {
            PlayersInThisRoom[0] = id.data.GetField("AddToRoom")[0].str;
            PlayersInThisRoom[1] = id.data.GetField("AddToRoom")[1].str;
        }
    }

    public void UpdatePos(Vector3 pos, float rot, string anim)
    {
        JSONObject data = new JSONObject();
        data.AddField("x", pos.x);
        data.AddField("y", pos.y);
        data.AddField("z", pos.z);
        data.AddField("rot", rot);
        data.AddField("anim", anim);
        socket.Emit("UpdatePos", data);
    }

    /// <summary>
    /// Applies only to the named client and only while PlayerController is enabled. It empties both
    /// room slots, drops the host role and shows the win panel with a disconnect message.
    /// </summary>
    void ForceWin(SocketIOEvent msg)
    {
        if (msg.data.GetField("ForceWin").str == ID)
        {
            if (PC.enabled == true)
            {
                PlayersInThisRoom[0] = String.Empty;
                PlayersInThisRoom[1] = String.Empty;
                Host = false;
                win.SetActive(true);
                winText.text = "THE OTHER PLAYER DISCONNECTED";
            }
        }

    }


    /// <summary>
    /// Claims the host role and places this client's current ID in slot 0. This means the ID event
    /// must arrive first.
    /// </summary>
    void SetHost(SocketIOEvent id)
    {
        Host = true;
        PlayersInThisRoom[0] = ID;
    }

    /// <summary>
    /// A single button toggles searching. Turning it on asks the server for rooms and starts the
    /// animated status text. Turning it off cancels the search, drops the host role and stops that
    /// coroutine.
    /// </summary>
    public void GetRooms()
    {
        isSearching = !isSearching;

        if (isSearching)
        {
            socket.Emit("GetRooms");
            ButtonText.text = "CANCEL";
            loadingtextCoroutine = StartCoroutine(loadingtext());
        }
        else
        {
            socket.Emit("CancelSearch");
            ButtonText.text = "PLAY";
            Host = false;
            StopCoroutine(loadingtextCoroutine);
        }
    }



    /// <summary>
    /// Cycles the trailing dots every half second while searching is on, checking isSearching only
    /// after each full two-second cycle. An empty ID switches the text to the connection-error
    /// message.
    /// </summary>
    IEnumerator loadingtext()
    {
        while (isSearching)
        {
            if (ID != String.Empty)
            {
                SearchingText.text = "SEARCHING FOR PLAYERS";
                yield return new WaitForSeconds(0.5f);
                SearchingText.text = "SEARCHING FOR PLAYERS.";
                yield return new WaitForSeconds(0.5f);
                SearchingText.text = "SEARCHING FOR PLAYERS..";
                yield return new WaitForSeconds(0.5f);
                SearchingText.text = "SEARCHING FOR PLAYERS...";
                yield return new WaitForSeconds(0.5f);
            }
            else
            {
                SearchingText.text = "CONNECTION ERROR TRYING TO CONNECT";
                yield return new WaitForSeconds(0.5f);
                SearchingText.text = "CONNECTION ERROR TRYING TO CONNECT.";
                yield return new WaitForSeconds(0.5f);
                SearchingText.text = "CONNECTION ERROR TRYING TO CONNECT..";
                yield return new WaitForSeconds(0.5f);
                SearchingText.text = "CONNECTION ERROR TRYING TO CONNECT...";
                yield return new WaitForSeconds(0.5f);
            }
        }
    }

    // Update is called once per frame

    void Update()
    {
        if (Host)
        {
            // Only the host starts the match. It does so once both slots are non-empty, sending
            // its ID to the server and running its own countdown, and playing stops this from
            // repeating.
            if (PlayersInThisRoom[0] != string.Empty && PlayersInThisRoom[1] != string.Empty && playing == false)
            {
                socket.Emit("StartMatchInRoom", JSONObject.CreateStringObject(ID));
                StartCoroutine(countdown());
                playing = true;
            }

            // Eases the remote figure toward its latest target each frame. A factor of
            // deltaTime*10 closes about a sixth of the gap per frame at 60 fps.
            Player2.transform.position = Vector3.Lerp(Player2.transform.position, PosPlayer2, Time.deltaTime * 10);
            Player2.transform.rotation = Quaternion.Lerp(Player2.transform.rotation, Quaternion.Euler(0, grados, 0), Time.deltaTime * 10);

        }
        else
        {
            Player1.transform.position = Vector3.Lerp(Player1.transform.position, PosPlayer1, Time.deltaTime * 10);
            Player1.transform.rotation = Quaternion.Lerp(Player1.transform.rotation, Quaternion.Euler(0, grados, 0), Time.deltaTime * 10);
        }
    }
}
