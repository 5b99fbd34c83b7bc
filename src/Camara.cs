/*
 * Moves the camera in a single-player mode and a two-player online mode. Offline, once play is
 * set, it eases toward the player on x, advances v units along its local forward axis each physics
 * step, and triggers the player's death when it gets more than offsetZ ahead of the player.
 * Online, it eases toward a point offsetZ in front of or behind the tagged player, depending on
 * that player's name.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using SocketIO;
using com.ootii.Messages;

public class Camara : MonoBehaviour {

	[Range(0, 1)]
	public float v;
	public GameObject Player;
	public bool play;
	public bool online;
	public float offsetZ = 10;
	public float offsetX = 1;

	public Animator animCanvasStart;

	void Awake () {
		Player = GameObject.FindGameObjectWithTag("Player");
	}

	public void Play(){
		if(!online){
			animCanvasStart.SetBool ("Menu", false);
			play = true;
		}else{
			play = true;
		}
	}
	void FixedUpdate () {
		if(!online){
			if (play == true) {
				// A lerp factor of deltaTime*3 eases x toward the player's x plus offsetX, while y
				// and z keep their current values, so only the Translate call moves the camera
				// along z.
				transform.position = Vector3.Lerp(transform.position, new Vector3(Player.transform.position.x + offsetX, transform.position.y, transform.position.z), Time.deltaTime*3);
				transform.Translate (Vector3.forward * v);
			}
			// This check runs even when play is false. The muerto test limits the camMorir call to
			// steps where the player is not already flagged dead.
			if (transform.position.z > Player.transform.position.z + offsetZ && PlayerController.singleton.muerto == false) {
				PlayerController.singleton.camMorir ();
			}
		}
		else if(play == true){
			// The camera follows Player1 from offsetZ ahead on z and any other player from offsetZ
			// behind. For Player2 it is also turned to a yaw of 180.
			if(Player.name == "Player1"){
				transform.position = Vector3.Lerp(transform.position, new Vector3(Player.transform.position.x + offsetX, transform.position.y, Player.transform.position.z + offsetZ), Time.deltaTime*3);
			}else{
				transform.position = Vector3.Lerp(transform.position, new Vector3(Player.transform.position.x + offsetX, transform.position.y, Player.transform.position.z - offsetZ), Time.deltaTime*3);
			}
			if(Player.name == "Player2"){
				if(transform.rotation.y != 180){
					gameObject.transform.rotation = Quaternion.Euler(0, 180, 0);
				}
			}
		}

	}
}
