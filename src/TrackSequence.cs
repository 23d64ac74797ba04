/*
 * Asset pairing a music clip with the prefab spawned for it, plus its rotation step, required
 * spells and sky effects.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Track Sequence", order = 52)]
public class TrackSequence : ScriptableObject {
	public AudioClip clip;
	public GameObject prefab;
	public int rotation;

	public Spell requireSpells;

	public SkyEffect[] skyEffects;


	[System.Serializable]
	public struct SkyEffect {
		public SkyProperties properties;
		public AnimationCurve curve;
	}
}
