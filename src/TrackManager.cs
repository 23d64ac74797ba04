/*
 * Schedules the music-driven track. Each frame it queues the next clip from the current group into
 * MusicManager.insertClip, inserting checkpoint or end clips once a group's duration is reached.
 * When MusicManager reports a planned clip, it spawns that clip's prefab ahead, at the distance
 * the track covers before the clip plays, and starts the clip's sky effects and time events with
 * the same delay. It also eases the checkpoint stop factors and scales track speed with audio
 * pitch. Static fields share this state with other scripts, and Reset restores it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TrackManager : MonoBehaviour {
	public TrackGroup[] groups;
	int group = 0;

	bool canRequestTrack = false;

	public float speed;

	public Text scroreText;

	public TrackSequence checkPointTrack;
	public TrackSequence endTrack;

	public TrackSequence[] sequences;

	/// <summary>
	/// Accumulated rotation in degrees, applied to each spawned piece around the manager's Z axis.
	/// </summary>
	public static int angle;

	int trackCount = 0;
	int trackCountFromCheckpoint = 0;

	public static int score;
	public static bool checkPoint;
	public static bool checkPointStop;

	public static float checkPointSmooth = 1;
	public static float checkPointQuickSmooth = 1;
	public static float checkPointLinearSmooth = 1;

	public static float trackSpeed;
	public static float trackMoveSpeed;

	public static bool drawScore;

	static TrackManager main;
	void Awake () {
		main = this;
	}

	void Start () {
		MusicManager.onPlanAudioClip += OnPlanAudioClip;
	}
	void Update () {
		if (!Controller.isEnable) {
			return;
		}
		if (drawScore) {
			scroreText.text = score.ToString();
			MusicManager.audioPitch = Mathf.Min((float)MusicManager.audioPitch + Time.deltaTime * 0.005f, 2);
		}

		// Two exponential eases toward 0 while stopped and 1 otherwise, plus a linear ramp at 2
		// per second divided by pitch. Only the linear one scales movement, so the track halts
		// fully at a checkpoint.
		checkPointSmooth = Mathf.Lerp(checkPointSmooth, checkPointStop ? 0 : 1, Time.deltaTime * 3f);
		checkPointQuickSmooth = Mathf.Lerp(checkPointQuickSmooth, checkPointStop ? 0 : 1, Time.deltaTime * 6f);
		checkPointLinearSmooth = Mathf.Clamp01(checkPointLinearSmooth + (checkPointStop ? -1 : 1) * Time.deltaTime * 2 / (float)MusicManager.audioPitch);
		trackSpeed = speed * (float)MusicManager.audioPitch;
		trackMoveSpeed = trackSpeed * checkPointLinearSmooth;


		// Switching groups needs both the spawned count to reach the duration and an empty insert
		// slot. The last group only restarts its count while the score is shown.
		if (trackCountFromCheckpoint == groups[group].duration && MusicManager.insertClip == null) {
			if (group < groups.Length - 1) {
				if (groups[group].endWithSpell) {
					checkPoint = true;
					MusicManager.insertClip = checkPointTrack.clip;
					canRequestTrack = false;
				}
				else if (groups[group].endWithDoor) {
					MusicManager.insertClip = endTrack.clip;
					canRequestTrack = false;
				}
				group++;
				trackCountFromCheckpoint = 0;
			}
			else if (drawScore) {
				trackCountFromCheckpoint = 0;
			}
		}
		// A random track is queued only outside checkpoints. Tracks needing spells that are not
		// all held are rerolled.
		if (!checkPoint && MusicManager.insertClip == null && trackCountFromCheckpoint != groups[group].duration) {
			int ind = Random.Range(0, groups[group].tracks.Length);
			Spell needed = groups[group].tracks[ind].requireSpells;
			while (needed != 0 && !SpellMenu.HaveSpell(needed)) {
				ind = Random.Range(0, groups[group].tracks.Length);
				needed = groups[group].tracks[ind].requireSpells;
			}
			MusicManager.insertClip = groups[group].tracks[ind].clip;
			canRequestTrack = false;
		}
	}

	void OnPlanAudioClip (AudioClip clip, double delay) {
		// Clips planned more than 12 seconds of pitch-scaled time ahead are ignored.
		if (delay * (float)MusicManager.audioPitch > 12) {
			return;
		}
		// find the right track to instantiate
		int r = Random.Range(0, sequences.Length);
		for (int i = 0; i < sequences.Length; i++) {
			int ind = (i+r)%sequences.Length;
			if (sequences[ind].clip == clip) {
				GameObject go = Instantiate(sequences[ind].prefab);
				if (sequences[ind].name == "Checkpoint") {
					checkpointPath = go.GetComponentInChildren<TrackPath>();
				}
				// Placed ahead by delay times trackSpeed, the distance pieces travel at full speed
				// before the clip starts. For example, 2 s at speed 20 is 40 units.
				go.transform.position = transform.position + Vector3.forward * (float)(delay * trackSpeed);
				go.transform.SetParent(transform, true);
				int angleDelta = sequences[ind].rotation;
				// The sequence at index 0 never adds rotation.
				if (ind == 0) {
					angleDelta = 0;
				}
				angle += angleDelta;
				float z = transform.eulerAngles.z;
				go.transform.RotateAround(transform.position, Vector3.forward, angle + z);
				// trackSpeed divided by pitch is the base speed from the last Update, so pieces
				// stretch along Z by that speed over 50.
				go.transform.localScale = new Vector3(1, 1, trackSpeed / 50f / (float)MusicManager.audioPitch);
				TimeEvent[] timeEvents = go.GetComponentsInChildren<TimeEvent>();
				for (int j = 0; j < timeEvents.Length; j++) {
					StartCoroutine(TriggerTimeEvents(timeEvents[j], (float)delay));
				}
				for (int j = 0; j < sequences[ind].skyEffects.Length; j++) {
					TrackSequence.SkyEffect effect = sequences[ind].skyEffects[j];
					Sky.PlaySkyEffect(effect.properties, effect.curve, clip.length/(float)MusicManager.audioPitch, (float)delay);
				}

				canRequestTrack = true;
				trackCount++;
				trackCountFromCheckpoint++;
				return;
			}
		}
	}
	IEnumerator TriggerTimeEvents (TimeEvent timeEvent, float delay) {
		yield return new WaitForSeconds(delay);
		timeEvent.StartEventWithDelay();
	}

	static TrackPath checkpointPath;
	public static void AdaptCheckPointSize () {
		// Example: pitch 1 gives 165 segments and pitch 1.2 gives 175. The path comes from the
		// last spawned Checkpoint sequence.
		checkpointPath.length = Mathf.FloorToInt(50 * (float)MusicManager.audioPitch + 115);
	}

	/// <summary>
	/// Stops pending time-event coroutines and returns counters, checkpoint flags, rotation and
	/// score to their starting values.
	/// </summary>
	public static void Reset () {
		main.StopAllCoroutines();
		main.group = 0;
		main.trackCount = 0;
		main.trackCountFromCheckpoint = 0;
		checkPoint = false;
		checkPointStop = false;
		checkPointSmooth = 1;
		checkPointQuickSmooth = 1;
		angle = 0;
		main.transform.rotation = Quaternion.identity;
		drawScore = false;
		score = 0;
		main.scroreText.text = "";
	}
}
