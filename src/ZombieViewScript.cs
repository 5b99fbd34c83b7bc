/*
 * On every physics step a Player-tagged collider stays inside the trigger, turns this object's yaw
 * toward it, slerping at rate v per second.
 */
using UnityEngine;

public class ZombieViewScript : MonoBehaviour
{
    public float v = 2;
    void OnTriggerStay(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            var target = (other.gameObject.transform.position - transform.position);
            target.y = 0; // same height as us
            var lookRot = Quaternion.LookRotation(target);
            transform.rotation = Quaternion.Slerp(transform.rotation, lookRot, Time.deltaTime * v);
        }

    }
}
