/*
 * Moves a hopping player from touch swipes and tracks its state. While cam.play is true, Update
 * turns finished touches into a call to checkSwipe, which runs one of four OnSwipe methods. Each
 * of these casts a ray down from a point offset by DistanciaCentro from this object and either
 * sets newpos to the hit tile or kills the player on water. Update eases the player toward newpos,
 * or pins it to a Tronco-tagged tile, and keeps this object 4 units above the player, so the rays
 * start from above. Offline it keeps Score and BestScore in PlayerPrefs; online it uses Player1 or
 * Player2, reverses Player2's swipes and reports moves, deaths and round wins to OM.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later instance destroys its own GameObject.
    /// </summary>
    public static PlayerController singleton;

    public Camara cam;
    public GameObject player;

    /// <summary>
    /// Distance from this object's position at which the downward rays start: along Z for up and
    /// down swipes, along X for left and right.
    /// </summary>
    public float DistanciaCentro;
    /// <summary>
    /// Position the player eases toward in Update; each successful hop sets it to the hit tile's
    /// position.
    /// </summary>
    public Vector3 newpos;

    Animator anim;
    /// <summary>
    /// Cleared by salto for TiempoSalto seconds after each hop; the OnSwipe methods ignore input
    /// while it is false.
    /// </summary>
    bool canJump = true;
    public float TiempoSalto = 0.2f;
    /// <summary>
    /// Minimum finger travel in screen pixels along the dominant axis for checkSwipe to count a
    /// swipe rather than a tap.
    /// </summary>
    public float SWIPE_THRESHOLD = 20f;

    public GameObject DieMenu;
    public bool muerto = false;
    /// <summary>
    /// Tile hit by the latest ray; when it is tagged Tronco, Update pins the player to it instead
    /// of easing toward newpos.
    /// </summary>
    public GameObject LastTouch;
    public int Score = 0;
    /// <summary>
    /// Net rows advanced: up hops add one and down hops subtract one. Score keeps the maximum, so
    /// five ups then two downs leave pasos at 3 and Score at 5.
    /// </summary>
    public int pasos = 0;
    public Text ScoreTxt;
    public Text ScoreRuntime;
    public Text BestScoreText;
    /// <summary>
    /// Target yaw in degrees, set by setrotate; Update turns the player toward it.
    /// </summary>
    private float grados = 0;

    /// <summary>
    /// Hop cooldown, started after every successful hop.
    /// </summary>
    private IEnumerator salto()
    {
        canJump = false;
        yield return new WaitForSeconds(TiempoSalto);
        canJump = true;
        StopCoroutine(salto());
    }

    /// <summary>
    /// Reached on Finish: moves the target to z 2.7258 while keeping the player's remaining
    /// distance to the target and the camera's Z offset from the player. Example: player z 100,
    /// newpos z 102.7 and camera z 95 give anterior 2.7 and posZCam 5; the player moves to z 0.0258
    /// and the camera to z -4.9742.
    /// </summary>
    public void finish()
    {
        float posZCam = (player.transform.position.z - cam.transform.position.z);
        float anterior = newpos.z - player.transform.position.z;
        // The new target keeps the player's X and takes a fixed height of 0.11 and z 2.7258, the
        // same row spacing Spawner uses.
        newpos = new Vector3(player.transform.position.x, 0.11f, 2.7258f);
        player.transform.position = new Vector3(player.transform.position.x, player.transform.position.y, newpos.z - anterior);
        cam.transform.position = new Vector3(cam.transform.position.x, cam.transform.position.y, player.transform.position.z - posZCam);
    }
    void Awake()
    {
        if (singleton == null)
        {
            singleton = this;
        }
        else
        {
            Destroy(gameObject);
        }
        // Offline the player is found by tag here; online the choice depends on OM.Host and is
        // made in Start.
        if (!online)
        {

            player = GameObject.FindWithTag("Player");
            anim = player.GetComponent<Animator>();
        }
    }
    void Start()
    {
        if (!online)
        {
            // Fills the XX placeholder with the saved best score, writing each 0 as the letter O,
            // so 105 shows as 1O5. An unset BestScore reads as 0.
            BestScoreText.text = BestScoreText.text.Replace("XX", PlayerPrefs.GetInt("BestScore").ToString().Replace("0", "O"));
        }
        else
        {


            // The host controls Player1; any other client takes Player2 and moves its first target
            // Z to 103.5. Either way the camera follows the chosen player.
            if (OM.Host)
            {
                player = GameObject.Find("Player1");
                anim = player.GetComponent<Animator>();
                cam.Player = player;
            }
            else
            {
                newpos.z = 103.5f;
                player = GameObject.Find("Player2");
                anim = player.GetComponent<Animator>();
                cam.Player = player;

            }
        }
    }

    #region die
    public GameObject zombie1, zombie2;
    public AudioClip[] Ticks;
    public AudioClip Aguaclip, ZombieDeath, CocheAtropello;

    /// <summary>
    /// Zombie death with a camera animation: shows both zombie objects, fires the player's cam
    /// trigger, enables the camera's Animator and plays ZombieDeath without checking the sounds
    /// preference, then runs morir.
    /// </summary>
    public void camMorir()
    {
        zombie1.SetActive(true);
        zombie2.SetActive(true);
        anim.SetTrigger("cam");
        cam.gameObject.GetComponent<Animator>().enabled = true;
        AudioSource.PlayClipAtPoint(ZombieDeath, cam.transform.position, 0.5f);
        morir();
    }
    /// <summary>
    /// Shared death path. Offline it stops the camera, shows the death menu with the score and adds
    /// one to the muerto counter in PlayerPrefs. Online, while OM.corazones is above zero it shows
    /// the menu and spawns a calavera at the player over the network; at zero it reports the loss
    /// to OM. It does not check muerto itself, so callers that must act only once check it first.
    /// </summary>
    public void morir()
    {
        if (!online)
        {

            cam.play = false;
            muerto = true;
            DieMenu.SetActive(true);

            ScoreTxt.text = Score.ToString();


            PlayerPrefs.SetInt("muerto", PlayerPrefs.GetInt("muerto") + 1);
        }
        else
        {
            muerto = true;
            if (OM.corazones > 0)
            {
                DieMenu.SetActive(true);
                OM.InstantiateOnNetwork("calavera", player.transform.position);
            }
            else
            {
                OM.OnLostByDie();
            }
        }

    }
    #endregion
    #region online
    [Header("Online!")]
    [Space(30)]
    public onlineManager OM;
    public bool online;
    public banderas BanderaRoja;
    public banderas BanderaAzul;
    #endregion
    #region actualizacion
    /// <summary>
    /// Only the offline game starts the camera here.
    /// </summary>
    public void StartPlay()
    {
        if (!online)
        {
            cam.Play();
        }
    }
    void Update()
    {
        // Eases the player toward grados by a deltaTime*10 share each frame.
        player.transform.rotation = Quaternion.Lerp(player.transform.rotation, Quaternion.Euler(0, grados, 0), Time.deltaTime * 10);

        if (!online)
        {
            // Score only rises, because a down hop lowers pasos but never Score. BestScore is
            // saved the moment the run passes it.
            if (pasos > Score)
            {
                Score = pasos;
                ScoreRuntime.text = Score.ToString().Replace("0", "O");
                if (Score > PlayerPrefs.GetInt("BestScore"))
                {
                    PlayerPrefs.SetInt("BestScore", Score);
                }
            }
        }

        // An X outside -65.11 to -10.01 kills the player, so X -9.5 is fatal. morir sets muerto,
        // so this fires once.
        if ((player.transform.position.x < -65.11f || player.transform.position.x > -10.01f) && !muerto)
        {
            morir();
            cam.play = false;

        }
        if (LastTouch)
        {
            // On a Tronco the player copies the log's position every frame and rides along with
            // it.
            if (LastTouch.gameObject.tag == "Tronco")
            {
                player.transform.position = LastTouch.transform.position;
                transform.position = new Vector3(player.transform.position.x, player.transform.position.y + 4f, player.transform.position.z);
            }
            else
            {
                // Covers a deltaTime*10 share of the remaining gap each frame, about a sixth at 60
                // frames per second.
                player.transform.position = Vector3.Lerp(player.transform.position, newpos, Time.deltaTime * 10f);
                // This object stays 4 units above the player; the OnSwipe rays are cast from here.
                transform.position = new Vector3(player.transform.position.x, player.transform.position.y + 4f, player.transform.position.z);
            }
        }
        else
        {
            player.transform.position = Vector3.Lerp(player.transform.position, newpos, Time.deltaTime * 10f);
            transform.position = new Vector3(player.transform.position.x, player.transform.position.y + 4f, player.transform.position.z);
        }
        // Began records both points at the start of the touch; Ended stores the end point and
        // classifies the gesture.
        if (cam.play)
        {
            foreach (Touch touch in Input.touches)
            {

                if (touch.phase == TouchPhase.Began)
                {
                    fingerUp = touch.position;
                    fingerDown = touch.position;
                }

                //Detects Swipe while finger is still moving
                if (touch.phase == TouchPhase.Moved)
                {
                    // With detectSwipeOnlyAfterRelease false the end point follows the finger,
                    // though Ended overwrites it before checkSwipe.
                    if (!detectSwipeOnlyAfterRelease)
                    {
                        fingerDown = touch.position;
                    }
                }

                //Detects swipe after finger is released
                if (touch.phase == TouchPhase.Ended)
                {
                    fingerDown = touch.position;
                    checkSwipe();
                }

            }
        }

    }

    #endregion
    /// <summary>
    /// Reacts to a tag string. Hurt and Zombie kill only a living player and play their clip only
    /// when the sounds preference is 1. Finish runs finish on every call. GanaP1 and GanaP2 count
    /// only for the player whose name matches.
    /// </summary>
    public void PlayerCollision(string tag)
    {

        if (tag == "Hurt" && muerto == false)
        {
            anim.SetTrigger("Hurt");
            if (PlayerPrefs.GetInt("sounds") == 1)
            {
                AudioSource.PlayClipAtPoint(CocheAtropello, cam.transform.position, .5f);
            }
            morir();
        }
        if (tag == "Zombie" && muerto == false)
        {
            anim.SetTrigger("Zombie");
            if (PlayerPrefs.GetInt("sounds") == 1)
            {
                AudioSource.PlayClipAtPoint(ZombieDeath, cam.transform.position, .5f);
            }

            morir();
        }
        if (tag == "Finish")
        {
            finish();
        }
        if (player != null)
        {

            // A round win adds to OM.wins, resets positions and kills BanderaAzul. The game is won
            // once wins exceeds 2, which is on the third round win.
            if (tag == "GanaP1" && player.name == "Player1")
            {
                OM.wins++;
                OM.OnRestartPos();
                BanderaAzul.Kill();
                if (OM.wins > 2)
                {
                    OM.OnWinByGame();
                }

            }
            // Same round logic for Player2, which kills BanderaRoja instead.
            if (tag == "GanaP2" && player.name == "Player2")
            {
                OM.wins++;
                OM.OnRestartPos();
                BanderaRoja.Kill();
                if (OM.wins > 2)
                {
                    OM.OnWinByGame();
                }

            }
        }

    }

    #region whereToJump
    private Vector2 fingerDown;
    private Vector2 fingerUp;
    public bool detectSwipeOnlyAfterRelease = false;
    /// <summary>
    /// Uses the larger axis if it exceeds SWIPE_THRESHOLD: 50 px up and 10 px right make an up
    /// swipe. Online, Player2's directions are reversed on both axes. Equal travel on both axes, or
    /// travel under the threshold, counts as a tap and gives a forward hop: up offline and for
    /// Player1, down for Player2.
    /// </summary>
    void checkSwipe()
    {
        //Check if Vertical swipe
        if (verticalMove() > SWIPE_THRESHOLD && verticalMove() > horizontalMove())
        {
            if (fingerDown.y - fingerUp.y > 0)//up swipe
            {
                if (!online)
                {
                    OnSwipeUp();
                }
                else
                {
                    if (player.name == "Player1")
                    {
                        OnSwipeUp();
                    }
                    else
                    {
                        OnSwipeDown();
                    }
                }

            }
            else if (fingerDown.y - fingerUp.y < 0)//Down swipe
            {
                if (!online)
                {
                    OnSwipeDown();
                }
                else
                {
                    if (player.name == "Player1")
                    {
                        OnSwipeDown();
                    }
                    else
                    {
                        OnSwipeUp();
                    }
                }

            }
            fingerUp = fingerDown;

        }

        //Check if Horizontal swipe
        else if (horizontalMove() > SWIPE_THRESHOLD && horizontalMove() > verticalMove())
        {


            if (fingerDown.x - fingerUp.x > 0)//Right swipe
            {
                if (!online)
                {
                    OnSwipeRight();
                }
                else
                {
                    if (player.name == "Player1")
                    {
                        OnSwipeRight();
                    }
                    else
                    {
                        OnSwipeLeft();
                    }
                }
            }
            else if (fingerDown.x - fingerUp.x < 0)//Left swipe
            {

                if (!online)
                {
                    OnSwipeLeft();
                }
                else
                {
                    if (player.name == "Player1")
                    {
                        OnSwipeLeft();
                    }
                    else
                    {
                        OnSwipeRight();
                    }
                }

            }

            fingerUp = fingerDown;
        }

        //No Movement at-all
        else
        {
            if (!online)
            {
                OnSwipeUp();
            }
            else
            {
                if (player.name == "Player1")
                {
                    OnSwipeUp();
                }
                else
                {
                    OnSwipeDown();
                }
            }

        }
    }

    float verticalMove()
    {
        return Mathf.Abs(fingerDown.y - fingerUp.y);
    }

    float horizontalMove()
    {
        return Mathf.Abs(fingerDown.x - fingerUp.x);
    }

    /// <summary>
    /// Yaw per direction: 0 for up, 180 for down, -90 for left, 90 for right.
    /// </summary>
    private void setrotate(float grados)
    {
        this.grados = grados;
    }
    /// <summary>
    /// Casts straight down with no length limit from DistanciaCentro ahead of this object along Z.
    /// A hop needs a hit, a living player and canJump. The yaw is set before the tile check, so the
    /// player turns even when the hop lands in water.
    /// </summary>
    void OnSwipeUp()
    {
        RaycastHit hit;
        Vector3 rayOrigin = new Vector3(transform.position.x, transform.position.y, transform.position.z + DistanciaCentro);
        Debug.DrawRay(rayOrigin, transform.TransformDirection(Vector3.down) * 5, Color.blue);
        if (Physics.Raycast(rayOrigin, transform.TransformDirection(Vector3.down), out hit, Mathf.Infinity))
        {
            if (!muerto && canJump)
            {

                setrotate(0);
                // Water kills the player in place. newpos is left unchanged, so online peers
                // receive the old position with the Blow action.
                if (hit.collider.gameObject.tag == "Agua")
                {

                    LastTouch = hit.collider.gameObject;
                    anim.SetTrigger("Blow");
                    if (online)
                    {
                        OM.UpdatePos(newpos, grados, "Blow");
                    }
                    if (PlayerPrefs.GetInt("sounds") == 1)
                    {
                        AudioSource.PlayClipAtPoint(Aguaclip, cam.transform.position, .5f);
                    }


                    morir();
                }
                else
                {

                    anim.SetTrigger("Jump");
                    // The target becomes the hit tile object's position.
                    newpos = hit.collider.gameObject.transform.position;
                    LastTouch = hit.collider.gameObject;
                    if (online)
                    {
                        OM.UpdatePos(newpos, grados, "Jump");
                    }
                    if (PlayerPrefs.GetInt("sounds") == 1)
                    {
                        // Int Random.Range excludes its upper bound, so the index always falls
                        // inside a non-empty Ticks.
                        AudioSource.PlayClipAtPoint(Ticks[Random.Range(0, Ticks.Length)], cam.transform.position, .5f);
                    }
                    StartCoroutine(salto());
                    // Only up hops pull the camera forward and raise pasos.
                    StartCoroutine(moverCam());
                    pasos++;
                }

            }
        }
    }

    /// <summary>
    /// Runs for about one second. Each frame it moves the camera's Z a deltaTime/6 share of its gap
    /// to the player, about 0.28% at 60 frames per second. Each up hop starts another run, so quick
    /// hops overlap several.
    /// </summary>
    IEnumerator moverCam()
    {
        float timer = 1f;
        while (timer > 0)
        {
            timer -= Time.deltaTime;
            cam.transform.position = Vector3.Lerp(cam.transform.position, new Vector3(cam.transform.position.x, cam.transform.position.y, player.transform.position.z), Time.deltaTime / 6);
            yield return null;
        }
        StopCoroutine(moverCam());

    }
    /// <summary>
    /// Same as OnSwipeUp, except that the ray starts DistanciaCentro behind, the yaw is 180, pasos
    /// drops by one and the camera is not moved.
    /// </summary>
    void OnSwipeDown()
    {
        RaycastHit hit;

        Vector3 rayOrigin = new Vector3(transform.position.x, transform.position.y, transform.position.z - DistanciaCentro);
        Debug.DrawRay(rayOrigin, transform.TransformDirection(Vector3.down) * 5, Color.blue);
        if (Physics.Raycast(rayOrigin, transform.TransformDirection(Vector3.down), out hit, Mathf.Infinity))
        {
            if (!muerto && canJump)
            {

                setrotate(180);

                if (hit.collider.gameObject.tag == "Agua")
                {

                    LastTouch = hit.collider.gameObject;
                    anim.SetTrigger("Blow");
                    if (PlayerPrefs.GetInt("sounds") == 1)
                    {
                        AudioSource.PlayClipAtPoint(Aguaclip, cam.transform.position, .5f);
                    }
                    if (online)
                    {
                        OM.UpdatePos(newpos, grados, "Blow");
                    }
                    morir();
                }
                else
                {
                    newpos = hit.collider.gameObject.transform.position;
                    LastTouch = hit.collider.gameObject;
                    if (online)
                    {
                        OM.UpdatePos(newpos, grados, "Jump");
                    }
                    if (PlayerPrefs.GetInt("sounds") == 1)
                    {
                        AudioSource.PlayClipAtPoint(Ticks[Random.Range(0, Ticks.Length)], cam.transform.position, .5f);
                    }
                    pasos--;
                    StartCoroutine(salto());
                    anim.SetTrigger("Jump");
                }

            }
        }
    }
    /// <summary>
    /// Sideways hop: the ray starts DistanciaCentro toward negative X with yaw -90, and neither
    /// pasos nor the camera changes.
    /// </summary>
    void OnSwipeLeft()
    {
        RaycastHit hit;
        Vector3 rayOrigin = new Vector3(transform.position.x - DistanciaCentro, transform.position.y, transform.position.z);
        Debug.DrawRay(rayOrigin, transform.TransformDirection(Vector3.down) * 5, Color.red);
        if (Physics.Raycast(rayOrigin, transform.TransformDirection(Vector3.down), out hit, Mathf.Infinity))
        {
            if (!muerto && canJump)
            {

                setrotate(-90);

                if (hit.collider.gameObject.tag == "Agua")
                {
                    LastTouch = hit.collider.gameObject;
                    anim.SetTrigger("Blow");
                    if (PlayerPrefs.GetInt("sounds") == 1)
                    {
                        AudioSource.PlayClipAtPoint(Aguaclip, cam.transform.position, .5f);
                    }
                    if (online)
                    {
                        OM.UpdatePos(newpos, grados, "Blow");
                    }
                    morir();
                }
                else
                {
                    StartCoroutine(salto());
                    anim.SetTrigger("Jump");
                    newpos = hit.collider.gameObject.transform.position;
                    LastTouch = hit.collider.gameObject;
                    if (PlayerPrefs.GetInt("sounds") == 1)
                    {
                        AudioSource.PlayClipAtPoint(Ticks[Random.Range(0, Ticks.Length)], cam.transform.position, .5f);
                    }
                    if (online)
                    {
                        OM.UpdatePos(newpos, grados, "Jump");
                    }
                }

            }
        }
    }
    /// <summary>
    /// Mirror of OnSwipeLeft toward positive X, with yaw 90.
    /// </summary>
    void OnSwipeRight()
    {
        RaycastHit hit;
        Vector3 rayOrigin = new Vector3(transform.position.x + DistanciaCentro, transform.position.y, transform.position.z);
        Debug.DrawRay(rayOrigin, transform.TransformDirection(Vector3.down) * 5, Color.red);
        if (Physics.Raycast(rayOrigin, transform.TransformDirection(Vector3.down), out hit, Mathf.Infinity))
        {
            if (!muerto && canJump)
            {


                setrotate(90);

                if (hit.collider.gameObject.tag == "Agua")
                {

                    LastTouch = hit.collider.gameObject;
                    anim.SetTrigger("Blow");
                    if (PlayerPrefs.GetInt("sounds") == 1)
                    {
                        AudioSource.PlayClipAtPoint(Aguaclip, cam.transform.position, .5f);
                    }
                    if (online)
                    {
                        OM.UpdatePos(newpos, grados, "Blow");
                    }
                    morir();
                }
                else
                {
                    newpos = hit.collider.gameObject.transform.position;
                    LastTouch = hit.collider.gameObject;
                    if (online)
                    {
                        OM.UpdatePos(newpos, grados, "Jump");
                    }
                    if (PlayerPrefs.GetInt("sounds") == 1)
                    {
                        AudioSource.PlayClipAtPoint(Ticks[Random.Range(0, Ticks.Length)], cam.transform.position, .5f);
                    }


                    StartCoroutine(salto());
                    anim.SetTrigger("Jump");
                }

            }
        }

    }

    #endregion

}
