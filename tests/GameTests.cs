/*
 * Runs the scene that Program builds through the frame loop and checks each part in turn. It
 * covers sky blending and effects, spectrum sizing, spell items and the menu, track planning and
 * placement, music scheduling, timed events, the controller and a full run to a checkpoint. Each
 * test sets static state or components, advances simulated time with Frames and asserts on what
 * the scene's components then hold.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class GameTests : SceneTest {
	float Exposure => sky.skyMaterial.GetFloat("_Exposure");
	SpellItem[] items => Program.menu.GetComponentsInChildren<SpellItem>();

	[Fact]
	public void SkyBlendsInfluencesByWeight () {
		Idle();
		// Weights 1.5 and 0.5 sum to 2, so exposure is (1 × 1.5 + 3 × 0.5) / 2 = 1.5 and blue is
		// (0 × 1.5 + 1 × 0.5) / 2 = 0.25.
		SkyProperties a = Program.Props(1, new Color(1, 0, 0)), b = Program.Props(3, new Color(0, 0, 1));
		// Enable is left false, so the asserts expect _Off never to be written.
		a.keys.Add(new SkyProperties.Key { label = "_Off", value = 5 });
		Sky.SetInfluence(a, 1.5f);
		Sky.SetInfluence(b, 0.5f);
		Frames(0.25f);
		Assert.Equal(1.5f, Exposure, 4);
		Assert.Equal(0.25f, sky.skyMaterial.GetColor("_SkyColor").b, 4);
		Assert.Equal(0, sky.skyMaterial.GetFloat("_Off"));
		Sky.SetInfluence(b, 0.005f);
		Sky.SetInfluence(a, 0.5f);
		Frames(0.25f);
		// The expected value leaves b's weight of 0.005 out. a's 0.5 gives 1 × 0.5, and the
		// missing 0.5 goes to the neutral exposure of 0.2.
		Assert.Equal(0.5f + 0.5f * 0.2f, Exposure, 4);
	}

	[Fact]
	public void SkyEffectsFollowTheirCurveUntilCleared () {
		Idle();
		Sky.PlaySkyEffect(Program.Props(1.2f, default), new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 0.5f)), 1, 0.5f);
		Frames(0.75f);
		Assert.Equal(0.2f, Exposure, 4);
		Frames(0.25f);
		// 0.325 is neutral 0.2 weighted 0.875 plus 1.2 weighted 0.125, a quarter of the way up a
		// curve that ends at 0.5.
		Assert.Equal(0.325f, Exposure, 4);
		Frames(1);
		// The curve is flat after its last key, so the weight holds at 0.5: 0.2 × 0.5 + 1.2 × 0.5
		// = 0.7.
		Assert.Equal(0.7f, Exposure, 4);
		Sky.ClearInfluences();
		Sky.PlayFailSkyEffect(2, 0);
		Frames(1);
		// 0.6 lies halfway between neutral 0.2 and the fail exposure of 1, so the fail weight is
		// 0.5 here.
		Assert.Equal(0.6f, Exposure, 4);
		Sky.ClearInfluences();
		Frames(0.5f);
		// With all influences cleared, exposure returns to neutral.
		Assert.Equal(0.2f, Exposure, 4);
	}

	[Fact]
	public void OnValidateWritesTheNeutralValues () {
		sky.skyMaterial = new Material();
		// OnValidate is private, so it is called through reflection on a fresh material.
		typeof(Sky).GetMethod("OnValidate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(sky, null);
		Assert.Equal(0.2f, Exposure);
		Assert.Equal(sky.neutral.coloKeys[0].value, sky.skyMaterial.GetColor("_SkyColor"));
	}

	[Fact]
	public void SpectrumEasesTheSizeWhilePlaying () {
		Idle();
		var size = Program.music.GetComponentInChildren<SpectrumToSize>();
		Frames(0.25f);
		// No clip is playing yet, so the scale stays at 1.
		Assert.Equal(1, size.transform.localScale.x);
		size.source.clip = new AudioClip { length = 10 };
		// A 10 s clip scheduled at 0 makes isPlaying true from now on.
		size.source.PlayScheduled(0);
		Frames(0.05f, 0.05f);
		// Bin 4 holds 0.3: 0.6 of the way from 0 to 0.5, so a size of 1.6, eased 0.05 × 12 of the way from 0.
		Assert.Equal(1.6f * 0.6f, size.transform.localScale.x, 4);
		// The normalised 0.6 is multiplied by skyFactor 0.5.
		Assert.Equal(0.6f * 0.5f, Shader.GetGlobalFloat("_SkyCenterColor"), 4);
	}

	[Fact]
	public void SpellItemFadesWhenSelectedAndKeepsUsedColours () {
		Idle();
		SpellItem item = items[0];
		item.selected = true;
		Frames(0.1f, 0.1f);
		Assert.Equal(0.8f, item.round.color.a, 4);
		// 0.1 s with smooth 8 eases 0.8 of the way, so green moves from white's 1 toward
		// focusCircle's 0.5: 1 − 0.5 × 0.8 = 0.6.
		Assert.Equal(0.6f, item.circle.material.GetColor("_Color").g, 4);
		item.Use();
		Frames(0.5f);
		Assert.Equal(item.usedRound, item.round.color);
		Assert.Equal(Color.white, item.circle.material.GetColor("_Color"));
		// Use sets the used colours and starts the particle system on the child object.
		Assert.True(item.GetComponentInChildren<ParticleSystem>().isPlaying);
	}

	[Fact]
	public void SpellMenuFocusesTheItemTheCursorPointsTo () {
		Idle();
		TrackManager.checkPointSmooth = 0.25f;
		// (−2, 0) points left, toward the Star item placed at (−1, 0, 0).
		Controller.cursorPos = new Vector2(-2, 0);
		Frames(0.25f);
		Assert.Equal(0.75f, Program.menu.group.alpha);
		// No description is given while the track is not stopped at the checkpoint.
		Assert.Equal("", SpellMenu.GetDescription());
		TrackManager.checkPointStop = true;
		Frames(0.25f);
		Assert.Equal("Star: faster music", SpellMenu.GetDescription());
		Controller.cursorPos = default;
		Frames(0.25f);
		// Recentering the cursor keeps the last focus.
		Assert.True(items[2].selected);
		items[2].used = true;
		Frames(0.25f);
		// A used item loses its selection.
		Assert.False(items[2].selected);
	}

	[Fact]
	public void SelectSpellUsesTheFocusedOrAFreeItem () {
		Idle();
		MusicManager.onPlanAudioClip(Sequence("Checkpoint").clip, 0);
		TrackManager.checkPointStop = true;
		Controller.cursorPos = new Vector2(-2, 0);
		Frames(0.25f);
		SpellMenu.SelectSpell();
		Assert.Equal(Spell.Star, SpellMenu.actif);
		// Star raises the pitch to 1.2, and the planned checkpoint path grows from 165 to 175.
		Assert.Equal(1.2, MusicManager.audioPitch, 4);
		Assert.Equal(175, tracks.GetComponentInChildren<TrackPath>().length);
		// HaveSpell is true only when every flag asked for is held.
		Assert.False(SpellMenu.HaveSpell(Spell.Star | Spell.Wings));
		SpellMenu.SelectSpell();
		SpellMenu.SelectSpell();
		// With no item focused, each call takes a free item until all three are held.
		Assert.True(SpellMenu.HaveSpell(Spell.Star | Spell.Wings | Spell.Skate));
		// A fourth call with every item used is expected not to throw.
		SpellMenu.SelectSpell();
	}

	[Fact]
	public void TrackManagerPlansItsGroupThenADoorThenScores () {
		TrackSequence winged = Sequence("Winged"), stormy = Sequence("Stormy");
		// winged needs Wings, which no spell has given yet, so only stormy can be picked for the
		// group's three tracks.
		tracks.groups[0] = new TrackGroup { tracks = new[] { winged, stormy }, duration = 3, endWithDoor = true };
		var planned = new List<AudioClip>();
		MusicManager.onPlanAudioClip += (clip, delay) => planned.Add(clip);
		Frames(30);
		Assert.Equal(new[] { stormy.clip, stormy.clip, stormy.clip, Sequence("Door").clip }, planned.GetRange(0, 4));
		// The next group is group 1, which may still not pick winged.
		Assert.Contains(tracks.groups[1].tracks, s => s.clip == planned[4] && s != winged);
		Assert.True(int.Parse(tracks.scroreText.text) > 0);
		Assert.True(MusicManager.audioPitch > 1);
	}

	[Fact]
	public void PlannedTracksArePlacedScaledAndTurned () {
		Idle();
		TrackManager.trackSpeed = 20;
		MusicManager.audioPitch = 2;
		tracks.sequences[0].rotation = 10;
		MusicManager.onPlanAudioClip(tracks.sequences[0].clip, 1);
		MusicManager.onPlanAudioClip(Sequence("Turn").clip, 1.5);
		MusicManager.onPlanAudioClip(Sequence("Turn").clip, 7);
		// The clip planned 7 s ahead adds no segment.
		Assert.Equal(2, tracks.transform.childCount);
		Transform first = tracks.transform.GetChild(0), turned = tracks.transform.GetChild(1);
		// z is trackSpeed times the planning delay: 20 × 1 here and 20 × 1.5 below.
		Assert.Equal(20, first.position.z, 4);
		Assert.Equal(0.2f, first.localScale.z, 4);
		Assert.Equal(0, first.eulerAngles.z, 4);
		Assert.Equal(30, turned.position.z, 4);
		Assert.Equal(30, turned.eulerAngles.z, 3);
	}

	[Fact]
	public void PlannedTracksFireTheirEventsAndSkyEffects () {
		Idle();
		MusicManager.onPlanAudioClip(Sequence("Stormy").clip, 1);
		Frames(2);
		// Stormy's fail effect has begun to pull exposure above neutral.
		Assert.True(Exposure > 0.2f);
		Assert.Equal(0, TrackManager.score);
		Frames(1);
		// The score event fires 2 s into the clip, which was planned 1 s ahead, so it lands
		// between 2 and 3 s.
		Assert.Equal(1, TrackManager.score);
	}

	[Fact]
	public void ResetPutsTheRunBack () {
		Idle();
		MusicManager.onPlanAudioClip(Sequence("Plain").clip, 1);
		Field("group").SetValue(tracks, 1);
		TrackManager.checkPoint = TrackManager.checkPointStop = TrackManager.drawScore = true;
		TrackManager.checkPointSmooth = TrackManager.checkPointQuickSmooth = 0;
		TrackManager.angle = 30;
		tracks.transform.rotation = Quaternion.AngleAxis(30, Vector3.forward);
		tracks.scroreText.text = "5";
		TrackManager.Reset();
		Frames(4);
		// Reset must bring back all three counters, set here through reflection, to 0.
		foreach (var name in new[] { "group", "trackCount", "trackCountFromCheckpoint" }) Assert.Equal(0, Field(name).GetValue(tracks));
		Assert.False(TrackManager.checkPoint || TrackManager.checkPointStop || TrackManager.drawScore);
		Assert.Equal(2, TrackManager.checkPointSmooth + TrackManager.checkPointQuickSmooth);
		Assert.Equal(0, TrackManager.angle + TrackManager.score);
		Assert.Equal(Quaternion.identity, tracks.transform.rotation);
		Assert.Equal("", tracks.scroreText.text);
	}

	/// <summary>
	/// Reads TrackManager's private instance fields by name.
	/// </summary>
	static FieldInfo Field (string name) => typeof(TrackManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);

	[Fact]
	public void TracksMoveAtTrackMoveSpeedAndFreezeAtAStop () {
		Frames(0.5f);
		Transform track = tracks.transform.GetChild(0);
		float z = track.position.z;
		Frames(0.25f);
		// 0.25 s at speed 10 moves a segment 2.5 units.
		Assert.Equal(z - 2.5f, track.position.z, 4);
		Application.isPlaying = false;
		// With isPlaying false, the tracks do not move.
		Frames(0.25f);
		Assert.Equal(z - 2.5f, track.position.z, 4);
		Application.isPlaying = true;
		TrackManager.checkPointStop = true;
		Frames(1);
		z = track.position.z;
		Frames(0.25f);
		// After a checkpoint stop has eased in, the tracks stand still.
		Assert.Equal(z, track.position.z);
	}

	[Fact]
	public void TrackPathDrawsStartLinesAndEnd () {
		Idle();
		MusicManager.onPlanAudioClip(Sequence("Plain").clip, 0);
		var path = tracks.GetComponentInChildren<TrackPath>();
		Graphics.draws.Clear();
		Frames(0.25f);
		Assert.Equal(new[] { path.start, path.line, path.end }, Graphics.draws.ConvertAll(d => d.mesh));
		Matrix4x4[] lines = Graphics.draws[1].matrices;
		// The start mesh sits at 0 and the lines at i + 2; the last line matrix is left all zero,
		// and the end mesh sits at length + 1.
		Assert.Equal(Matrix4x4.Translate(Vector3.forward * 0), Graphics.draws[0].matrices[0]);
		Assert.Equal(path.length, lines.Length);
		for (int i = 0; i < path.length - 1; i++) Assert.Equal(Matrix4x4.Translate(Vector3.forward * (i + 2)), lines[i]);
		Assert.Equal(default, lines[path.length - 1]);
		Assert.Equal(Matrix4x4.Translate(Vector3.forward * (path.length + 1)), Graphics.draws[2].matrices[0]);
	}

	[Fact]
	public void MusicManagerPlansClipsBackToBack () {
		Idle();
		var planned = new List<(AudioClip clip, double delay)>();
		MusicManager.onPlanAudioClip += (clip, delay) => planned.Add((clip, delay));
		AudioClip first = new AudioClip { length = 4 }, second = new AudioClip { length = 3 };
		MusicManager.insertClip = first;
		Frames(0.25f);
		MusicManager.insertClip = second;
		Frames(2);
		// The first 4 s clip is planned at once with no delay. The second waits until less than
		// planAhead 2 s of music is left.
		Assert.Equal(new[] { (first, 0d) }, planned);
		Frames(0.25f);
		// 1.75 is the first clip's end at 4 s minus the planning time of 2.25 s; the second clip
		// goes to the other source.
		Assert.Equal((second, 1.75), planned[1]);
		Assert.Null(MusicManager.insertClip);
		Assert.Same(second, Program.music.sources[1].clip);
	}

	[Fact]
	public void TimeEventFiresAfterDelayOverPitch () {
		Idle();
		var timeEvent = new GameObject().AddComponent<TimeEvent>();
		int calls = 0;
		timeEvent.onEvent.AddListener(() => calls++);
		timeEvent.delay = 2;
		MusicManager.audioPitch = 2;
		timeEvent.StartEventWithDelay();
		Frames(0.75f);
		// Delay 2 at pitch 2 waits 1 s, so nothing has fired at 0.75 s and one call has by 1.75 s.
		Assert.Equal(0, calls);
		Frames(1);
		Assert.Equal(1, calls);
	}

	[Fact]
	public void ControllerFollowsAxesAndEnabled () {
		Input.axes["Horizontal"] = -0.5f;
		Input.axes["Vertical"] = 0.25f;
		Frames(0.25f);
		// (−0.5, 0.25) × maxRange 2 = (−1, 0.5).
		Assert.Equal(new Vector2(-1, 0.5f), Controller.cursorPos);
		Controller.main.enabled = false;
		Assert.False(Controller.isEnable);
		Controller.main.enabled = true;
		Assert.True(Controller.isEnable);
	}

	[Fact]
	public void SceneRunsToACheckpointAndTakesASpell () {
		Input.axes["Vertical"] = 1;
		Frames(10);
		// After 10 s, three segments are laid and the run is stopped at the checkpoint.
		Assert.Equal(3, tracks.transform.childCount);
		Assert.True(TrackManager.checkPointStop);
		Assert.Equal((Spell)0, SpellMenu.actif);
		Frames(7);
		// The stick held up points at the Wings item at (0, 1, 0), and the checkpoint's 7 s event
		// takes it.
		Assert.Equal(Spell.Wings, SpellMenu.actif);
		Assert.False(TrackManager.checkPointStop);
		Assert.True(TrackManager.trackMoveSpeed > 0);
	}
}
