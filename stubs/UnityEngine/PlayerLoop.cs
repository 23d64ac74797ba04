// Stand-in for the Unity engine: the frame loop, coroutines and the clock.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	// Does the engine's part: Update runs one frame of every live MonoBehaviour, then moves the coroutines on.
	public static class PlayerLoop {
		static List<MonoBehaviour> live = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		static int frame;

		public static void Clear () {
			live.Clear();
			coroutines.Clear();
			frame = 0;
			Time.time = Time.deltaTime = 0;
			Application.isPlaying = true;
			Graphics.draws.Clear();
			Input.axes.Clear();
			Shader.globals.Clear();
		}
		internal static void Wake (MonoBehaviour b) {
			live.Add(b);
			b.Send("Awake");
			if (b.enabled) b.Send("OnEnable");
		}
		public static void Update (float deltaTime) {
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			frame++;
			var now = live.ToArray();
			foreach (var b in now) if (b.enabled && !b.started) { b.started = true; b.Send("Start"); }
			foreach (var b in now) if (b.enabled) b.Send("Update");
			foreach (var c in coroutines.ToArray()) if (coroutines.Contains(c) && frame > c.frame && Time.time >= c.until) Step(c);
		}
		internal static void Step (Coroutine c) {
			if (!c.routine.MoveNext()) {
				coroutines.Remove(c);
				return;
			}
			c.frame = frame;
			// Any yield other than WaitForSeconds resumes on the next frame, WaitForEndOfFrame
			// included, unlike Unity, which resumes it at the end of the same frame.
			c.until = Time.time + (c.routine.Current is WaitForSeconds w ? w.seconds : 0);
		}
	}

	public class Coroutine {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal float until;
		internal int frame;
	}
	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}
	public class WaitForEndOfFrame { }
	public static class Time { public static float time, deltaTime; }
	public static class Application { public static bool isPlaying = true; }
	public static class Debug { public static void LogError (object message) => System.Console.Error.WriteLine(message); }
}
