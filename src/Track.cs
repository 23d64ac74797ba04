/*
 * Moves the track piece backwards along Z each frame at the manager's current move speed.
 */
using UnityEngine;

public class Track : MonoBehaviour {
	void Update () {
		if (Application.isPlaying) {
			transform.Translate(-Vector3.forward * Time.deltaTime * TrackManager.trackMoveSpeed);
		}
	}
}
