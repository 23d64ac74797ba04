/*
 * Drives a radial spell picker that reacts while the track is stopped at a checkpoint. Each frame
 * it selects the item whose direction best matches the controller cursor. SelectSpell consumes the
 * focused item and adds its flag to the static active set.
 */
using UnityEngine;

public class SpellMenu : MonoBehaviour {
	public CanvasGroup group;

	int focus = -1;
	SpellItem[] spellItems;

	float _alpha = 0;
	float alpha {
		get {
			return _alpha;
		}
		set {
			if (_alpha != value) {
				_alpha = value;
				group.alpha = alpha;
			}
		}
	}

	float[] spellWeights;

	static int spellCount;


	static SpellMenu main;
	void Awake () {
		spellItems = GetComponentsInChildren<SpellItem>();
		spellWeights = new float[spellItems.Length];
		main = this;
	}


	void Update () {
		alpha = 1 - TrackManager.checkPointSmooth;
		if (!TrackManager.checkPointStop) {
			return;
		}

		Vector3 pos = transform.position;
		Vector2 c = Controller.cursorPos;
		float m = c.magnitude;
		if (m > 0) {
			c /= m;
		}

		int ind = -1;
		float weight = 0;
		for (int i = 0; i < spellItems.Length; i++) {
			Vector2 v = (spellItems[i].transform.position-pos).normalized;
			// Weight is the cosine between the cursor and item directions, scaled by how far the
			// cursor is pushed relative to maxRange. A centred cursor gives 0 for every item, so
			// nothing beats the starting weight of 0.
			float w = Vector2.Dot(c, v) * (m / Controller.main.maxRange);

			spellWeights[i] = w;

			if (w > weight) {
				weight = w;
				ind = i;
			}
		}
		// With no positive weight, the last focused item stays selected unless it has been used.
		if (ind == -1 && focus != -1 && !spellItems[focus].used) {
			ind = focus;
		}
		for (int i = 0; i < spellItems.Length; i++) {
			spellItems[i].selected = (i == ind);
		}
		if (ind != -1) {
			focus = ind;
		}
	}

	public static void SelectSpell () {
		// Once every item is used, nothing more is granted. An unfocused or used choice is
		// replaced by a random unused item.
		if (spellCount == main.spellItems.Length) {
			return;
		}
		int ind = main.focus;
		while (ind == -1 || main.spellItems[ind].used) {
			ind = Random.Range(0, main.spellItems.Length);
		}
		SpellItem item = main.spellItems[ind];
		item.Use();
		actif |= item.spell;
		
		spellCount++;

		// Star speeds up the music and resizes the checkpoint path to match the new pitch.
		if (item.spell == Spell.Star) {
			MusicManager.audioPitch += 0.2f;
			TrackManager.AdaptCheckPointSize();
		}
	}

	public static Spell actif;
	public static bool HaveSpell (Spell spell) {
		return (actif & spell) == spell;
	}

	public static string GetDescription () {
		if (main.focus == -1) {
			return "";
		}
		return main.spellItems[main.focus].description;
	}
}
