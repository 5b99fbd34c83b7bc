/*
 * Each frame, this copies the Cam object's z position onto this object and leaves its own x and y
 * unchanged.
 */
using UnityEngine;

public class GetCamZ : MonoBehaviour {
	public GameObject Cam;
	void Update () {
		this.transform.position = new Vector3(this.transform.position.x,this.transform.position.y,Cam.transform.position.z);
	}
}
