using UnityEngine;
using UnityEngine.Events;
using System.Collections;

public class TimeEvent : MonoBehaviour {
	/// <summary>
	/// Seconds into the track's clip at pitch 1.
	/// </summary>
	public float delay;
	public UnityEvent onEvent = new UnityEvent();

	/// <summary>
	/// Called by TrackManager when the track's clip starts.
	/// </summary>
	public void StartEventWithDelay () {
		StartCoroutine(EventCoroutine());
	}
	IEnumerator EventCoroutine () {
		// A higher pitch plays the clip faster, so the event comes sooner.
		yield return new WaitForSeconds(delay / (float)MusicManager.audioPitch);
		onEvent.Invoke();
	}
}
