/*
 * Drives a three-level microphone meter: SetMicStatus compares an RMS value with three rising
 * thresholds and shows or hides two child objects per level.
 */
using UnityEngine;

public class MicStatus : MonoBehaviour {
	GameObject[] volume1Gos;
	GameObject[] volume2Gos;
	GameObject[] volume3Gos;
	bool[] onoffs;

	void Awake() {
		// Each level pairs two children: Volume1 with Volume4, Volume2 with Volume5, Volume3 with
		// Volume6.
		volume1Gos = new GameObject[2];
		volume1Gos[0] = TransformHelper.FindChild<Transform>(transform,"Volume1").gameObject;
		volume1Gos[1] = TransformHelper.FindChild<Transform>(transform,"Volume4").gameObject;

		volume2Gos = new GameObject[2];
		volume2Gos[0] = TransformHelper.FindChild<Transform>(transform,"Volume2").gameObject;
		volume2Gos[1] = TransformHelper.FindChild<Transform>(transform,"Volume5").gameObject;

		volume3Gos = new GameObject[2];
		volume3Gos[0] = TransformHelper.FindChild<Transform>(transform,"Volume3").gameObject;
		volume3Gos[1] = TransformHelper.FindChild<Transform>(transform,"Volume6").gameObject;

		onoffs = new bool[3];
	}

	//0,0.001584893,0.01,0.01995262,0.01584893,0.06309573,0.03981072,0.2511886,0.2951209,1.730506
	public void SetMicStatus(float rms){
		onoffs[0] = false;
		onoffs[1] = false;
		onoffs[2] = false;

		// Levels are cumulative, so rms 0.1 passes the first two thresholds and lights levels 1
		// and 2 while level 3 stays hidden.
		if (rms > 0.015848933f) {
			onoffs[0] = true;
		}
		if (rms > 0.06309573f){
			onoffs[1] = true;
		}
		if (rms > 0.25118864f){
			onoffs[2] = true;
		}

		SetShow (volume1Gos, onoffs[0]);
		SetShow (volume2Gos, onoffs[1]);
		SetShow (volume3Gos, onoffs[2]);
	}

	void SetShow(GameObject[] gos,bool show){
		foreach(GameObject go in gos){
			go.SetActive (show);
		}
	}
}
