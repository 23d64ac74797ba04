using UnityEngine;
using UnityEngine.Events;
using System.Collections;

public class TimeEvent : MonoBehaviour {
	// Seconds into the track's clip at pitch 1.
	public float delay;
	public UnityEvent onEvent = new UnityEvent();

	public void StartEventWithDelay () {
		StartCoroutine(EventCoroutine());
	}
	IEnumerator EventCoroutine () {
		// A higher pitch plays the clip faster, so the event comes sooner.
		yield return new WaitForSeconds(delay / (float)MusicManager.audioPitch);
		onEvent.Invoke();
	}
}
