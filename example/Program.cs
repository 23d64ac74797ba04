/*
 * Builds the whole game scene in code, then runs it for sixty simulated seconds. Build gives
 * MusicManager two sources and has a SpectrumToSize read one spectrum bin. It gives Sky neutral
 * and fail properties, and makes six TrackSequences whose prefabs hold a TrackPath and one
 * TimeEvent per timed action. It also sets up a TrackManager with three groups, a SpellMenu over
 * three SpellItems and a Controller. Build must run before any frame, and the static fields keep
 * the built parts for Main and the tests.
 */
using UnityEngine;
using UnityEngine.UI;

// Does the engine's part: builds the scene in code, as the editor would have serialized it, and runs its frames.
public static class Program {
	/// <summary>
	/// Build fills these four fields, and the tests reach the scene through them.
	/// </summary>
	public static MusicManager music;
	public static Sky sky;
	public static TrackManager tracks;
	public static SpellMenu menu;

	public static void Build () {
		var go = new GameObject("Music");
		AudioSource source = go.AddComponent<AudioSource>();
		// Only bin 4 of the 64 is nonzero, and size.frequency below reads bin 4, so SpectrumToSize
		// sees a steady 0.3.
		source.spectrum = new float[64];
		source.spectrum[4] = 0.3f;
		music = go.AddComponent<MusicManager>();
		// MusicManager alternates clips between these two sources; only the first carries the
		// spectrum.
		music.sources = new[] { source, go.AddComponent<AudioSource>() };
		var size = go.AddComponent<SpectrumToSize>();
		size.source = source;
		// As the test traces it, 0.3 lies 0.6 of the way from 0 to 0.5, which gives a size of 1.6
		// between 1 and 2.
		size.sizeRemap = new Vector4(0, 0.5f, 1, 2);
		size.frequency = 4;
		size.skyFactor = 0.5f;

		sky = new GameObject("Sky").AddComponent<Sky>();
		sky.skyMaterial = new Material();
		sky.neutral = Props(0.2f, new Color(0.1f, 0.2f, 0.6f));
		sky.fail = Props(1, new Color(0.8f, 0, 0));
		// Rises from 0 to a peak of 1 at half time and falls back to 0 at the end.
		sky.failCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));

		// Each ordinary sequence calls this 2 s into its clip at pitch 1, and TimeEvent shortens
		// that delay by the pitch.
		System.Action point = () => TrackManager.score++;
		TrackSequence plain = Sequence("Plain", 4, 40, (2, point)), turn = Sequence("Turn", 4, 40, (2, point));
		TrackSequence winged = Sequence("Winged", 4, 40, (2, point)), stormy = Sequence("Stormy", 4, 40, (2, point));
		turn.rotation = 30;
		winged.requireSpells = Spell.Wings;
		stormy.skyEffects = new[] { new TrackSequence.SkyEffect { properties = sky.fail, curve = sky.failCurve } };
		// The checkpoint clip lasts 8 s. At 0.5 s it stops the track, and at 7 s it takes a spell
		// and clears both flags, so the run goes on by itself.
		TrackSequence checkpoint = Sequence("Checkpoint", 8, 165, (0.5f, () => TrackManager.checkPointStop = true),
			(7, () => { SpellMenu.SelectSpell(); TrackManager.checkPointStop = TrackManager.checkPoint = false; }));
		TrackSequence door = Sequence("Door", 4, 40, (0.5f, () => TrackManager.drawScore = true));

		tracks = new GameObject("Tracks").AddComponent<TrackManager>();
		tracks.speed = 10;
		tracks.scroreText = new GameObject("Score").AddComponent<Text>();
		tracks.checkPointTrack = checkpoint;
		tracks.endTrack = door;
		// Lists all six sequences, while the groups below hold only the four ordinary ones.
		tracks.sequences = new[] { plain, turn, winged, stormy, checkpoint, door };
		// The first group closes with a spell checkpoint, the second with a door and the third
		// with neither.
		tracks.groups = new[] {
			new TrackGroup { tracks = new[] { plain, stormy }, duration = 2, endWithSpell = true },
			new TrackGroup { tracks = new[] { plain, turn, winged }, duration = 2, endWithDoor = true },
			new TrackGroup { tracks = new[] { plain, turn, winged, stormy }, duration = 3 }
		};

		var spells = new GameObject("Spells");
		string[] descriptions = { "Wings: fly over the gaps", "Skate: slide under the bars", "Star: faster music" };
		Vector3[] places = { new Vector3(0, 1, 0), new Vector3(1, 0, 0), new Vector3(-1, 0, 0) };
		// Item i gets the flag 1 << i (1, 2 and 4) along with descriptions[i] and places[i].
		for (int i = 0; i < 3; i++) {
			var item = new GameObject(descriptions[i]).AddComponent<SpellItem>();
			item.transform.position = places[i];
			// The menu finds its items with GetComponentsInChildren, so each must sit under
			// spells.
			item.transform.SetParent(spells.transform, true);
			var particles = new GameObject("Particles");
			particles.transform.SetParent(item.transform, true);
			particles.AddComponent<ParticleSystem>();
			item.round = item.gameObject.AddComponent<Image>();
			// round and circle are two Images on one object; only circle gets its own material,
			// whose _Color the tests read.
			item.circle = item.gameObject.AddComponent<Image>();
			item.circle.material = new Material();
			item.spell = (Spell)(1 << i);
			item.description = descriptions[i];
			item.smooth = 8;
			item.focusRound = new Color(1, 0.8f, 0.2f);
			item.usedRound = new Color(0.3f, 0.3f, 0.3f, 0.5f);
			item.focusCircle = new Color(1, 0.5f, 0);
		}
		menu = spells.AddComponent<SpellMenu>();
		menu.group = spells.AddComponent<CanvasGroup>();

		// maxRange 2 turns a full stick of 1 into a cursor 2 units out.
		new GameObject("Player").AddComponent<Controller>().maxRange = 2;
	}

	/// <summary>
	/// Makes a SkyProperties with one enabled _Exposure float and one enabled _SkyColor colour; the
	/// tests use it too.
	/// </summary>
	public static SkyProperties Props (float exposure, Color color) {
		var p = ScriptableObject.CreateInstance<SkyProperties>();
		p.keys.Add(new SkyProperties.Key { enable = true, label = "_Exposure", value = exposure });
		p.coloKeys.Add(new SkyProperties.ColorKey { enable = true, label = "_SkyColor", value = color });
		return p;
	}

	/// <summary>
	/// The clip lasts seconds at pitch 1, and each (delay, call) pair gets its own TimeEvent on the
	/// prefab root.
	/// </summary>
	static TrackSequence Sequence (string name, float seconds, int length, params (float delay, System.Action call)[] events) {
		// The prefab flag keeps the frame loop from waking this object; only its Instantiate
		// copies run.
		var prefab = new GameObject(name, true);
		prefab.AddComponent<Track>();
		var child = new GameObject("Path", true);
		child.transform.SetParent(prefab.transform, true);
		var path = child.AddComponent<TrackPath>();
		path.start = new Mesh();
		path.line = new Mesh();
		path.end = new Mesh();
		path.trackMaterial = new Material();
		path.length = length;
		foreach (var e in events) {
			var timeEvent = prefab.AddComponent<TimeEvent>();
			timeEvent.delay = e.delay;
			timeEvent.onEvent.AddListener(e.call);
		}
		var s = ScriptableObject.CreateInstance<TrackSequence>();
		s.name = name;
		s.clip = new AudioClip { name = name, length = seconds };
		s.prefab = prefab;
		// Empty rather than null, so a sequence without sky effects can still be looped over;
		// stormy replaces it.
		s.skyEffects = new TrackSequence.SkyEffect[0];
		return s;
	}

	// Arguments: the stick held through the run, horizontal and vertical from -1 to 1; straight up when left out.
	public static void Main (string[] args) {
		Build();
		var invariant = System.Globalization.CultureInfo.InvariantCulture;
		// Both axes are read only when there are at least two arguments. Otherwise the stick is
		// (0, 1), which maxRange 2 turns into a cursor of (0, 2).
		Input.axes["Horizontal"] = args.Length > 1 ? float.Parse(args[0], invariant) : 0;
		Input.axes["Vertical"] = args.Length > 1 ? float.Parse(args[1], invariant) : 1;
		// 1800 frames of 1/30 s make 60 simulated seconds.
		for (int frame = 1; frame <= 60 * 30; frame++) {
			PlayerLoop.Update(1 / 30f);
			// Draw calls are recorded but never read here, so they are dropped each frame to keep
			// the list from growing.
			Graphics.draws.Clear();
			if (frame % 30 == 0) {
				System.Console.WriteLine($"{frame / 30,2}s pitch {MusicManager.audioPitch:0.000} stop {TrackManager.checkPointStop} spells {SpellMenu.actif} focus \"{SpellMenu.GetDescription()}\" score \"{tracks.scroreText.text}\" segments {tracks.transform.childCount} exposure {sky.skyMaterial.GetFloat("_Exposure"):0.00}");
			}
		}
	}
}
