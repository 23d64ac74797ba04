using UnityEngine;

public class MusicManager : MonoBehaviour {
	public static double audioPitch = 1;
	public static AudioClip insertClip;
	public static System.Action<AudioClip, double> onPlanAudioClip;

	public AudioSource[] sources;
	// Seconds before the planned music ends within which the next clip is planned.
	public float planAhead = 2;

	int next;
	double end;

	void Update () {
		for (int i = 0; i < sources.Length; i++) {
			sources[i].pitch = (float)audioPitch;
		}
		double now = AudioSettings.dspTime;
		if (insertClip != null && end - now < planAhead) {
			// Clips play back to back on alternating sources.
			double start = System.Math.Max(end, now);
			AudioClip clip = insertClip;
			sources[next].clip = clip;
			sources[next].PlayScheduled(start);
			next = (next + 1) % sources.Length;
			insertClip = null;
			end = start + clip.length / audioPitch;
			onPlanAudioClip?.Invoke(clip, start - now);
		}
	}
}
