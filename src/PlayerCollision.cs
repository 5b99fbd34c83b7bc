/*
 * Passes the tag of anything that enters this object's trigger to the PlayerCollision method of
 * the PlayerController singleton.
 */
using UnityEngine;
using DG.Tweening;
using com.ootii.Messages;

public class PlayerCollision : MonoBehaviour
{
    void OnTriggerEnter (Collider col) {
		PlayerController.singleton.PlayerCollision (col.gameObject.tag);
	}
}
