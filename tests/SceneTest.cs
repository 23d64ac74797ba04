using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty scene, the game's statics as loaded, and the example's scene built.
public class SceneTest {
	protected TrackManager tracks => Program.tracks;
	protected Sky sky => Program.sky;

	public SceneTest () {
		PlayerLoop.Clear();
		foreach (var type in typeof(Sky).Assembly.GetTypes()) {
			foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
				if (f.GetValue(null) is System.Collections.IDictionary d) d.Clear();
				else if (!f.IsLiteral) f.SetValue(null, f.FieldType.IsValueType ? System.Activator.CreateInstance(f.FieldType) : null);
			}
		}
		MusicManager.audioPitch = 1;
		TrackManager.checkPointSmooth = TrackManager.checkPointQuickSmooth = TrackManager.checkPointLinearSmooth = 1;
		Random.InitState(1);
		Program.Build();
	}

	protected static void Frames (float seconds, float deltaTime = 0.25f) {
		for (float t = 0; t < seconds; t += deltaTime) PlayerLoop.Update(deltaTime);
	}

	// Stops the player so TrackManager plans nothing by itself; its Start still runs.
	protected static void Idle () {
		Controller.main.enabled = false;
		Frames(0.25f);
	}

	protected TrackSequence Sequence (string name) => System.Array.Find(tracks.sequences, s => s.name == name);
}
