/*
 * A MonoBehaviour whose Start and Update are empty, so it runs no logic.
 */
using UnityEngine;

public class ResKeeper : MonoBehaviour {
	

	void Start () {
	
	}
	
	void Update () {
	
	}
}
