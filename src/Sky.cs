/*
 * Blends weighted sky presets into the sky material's shader properties every frame. Callers
 * register weights through the static SetInfluence, either directly or through coroutines started
 * by PlaySkyEffect. Those weights live in a dictionary shared by all instances. Update sums them,
 * fills any shortfall below 1 with the neutral preset, and normalises when they exceed 1. Awake
 * must run before the static effect methods, since those go through the stored instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class Sky : MonoBehaviour {
	public Material skyMaterial;
	public SkyProperties neutral;
	public SkyProperties fail;
	public AnimationCurve failCurve;

	/// <summary>
	/// Weight per preset, shared statically. SetInfluence removes entries instead of storing
	/// weights under 0.01.
	/// </summary>
	static Dictionary<SkyProperties, float> influences = new Dictionary<SkyProperties, float>();

	static Sky main;

	void Awake () {
		main = this; // Have unity use the Sky.main singleton.
	}
	/// <summary>
	/// In the editor, pushes every neutral key to the material regardless of its enable flag, so
	/// the material previews the neutral sky.
	/// </summary>
	void OnValidate () {
		if (neutral != null) {
			for (int i = 0; i < neutral.keys.Count; i++) {
				skyMaterial.SetFloat(neutral.keys[i].label, neutral.keys[i].value);
			}
			for (int i = 0; i < neutral.coloKeys.Count; i++) {
				skyMaterial.SetColor(neutral.coloKeys[i].label, neutral.coloKeys[i].value);
			}
		}
	}

	/// <summary>
	/// Reused each frame as accumulators, keyed by shader property name.
	/// </summary>
	Dictionary<string, float> properties = new Dictionary<string, float>();
	Dictionary<string, Color> colorProperties = new Dictionary<string, Color>();
	void Update () {
		ComputeSkyProperties();
	}
	void ComputeSkyProperties () {
		properties.Clear();
		colorProperties.Clear();
		float total = 0;
		bool addedNeutral = false;
		foreach (var influ in influences) {
			total += influ.Value;
		}
		// Example: a single preset at 0.3 gives neutral the remaining 0.7, so the blend sums to 1.
		// The neutral entry is removed again after accumulation.
		if (total < 1) {
			influences.Add(neutral, 1-total);
			total = 1;
			addedNeutral = true;
		}
		foreach (var influ in influences) {
			foreach (var key in influ.Key.keys) {
				if (key.enable) {
					if (properties.ContainsKey(key.label)) {
						// Each enabled key adds its value times the preset weight, so shared
						// labels end up as a weighted sum.
						properties[key.label] = properties[key.label] + key.value * influ.Value;
					}
					else {
						properties.Add(key.label, key.value * influ.Value);
					}
				}
			}
			foreach (var colorKey in influ.Key.coloKeys) {
				if (colorKey.enable) {
					if (colorProperties.ContainsKey(colorKey.label)) {
						colorProperties[colorKey.label] = colorProperties[colorKey.label] + colorKey.value * influ.Value;
					}
					else {
						colorProperties.Add(colorKey.label, colorKey.value * influ.Value);
					}
				}
			}
		}
		if (addedNeutral)
			influences.Remove(neutral);
		// Above 1, every accumulated value is scaled by 1/total; two presets at weight 1 give a
		// total of 2, so each contributes half. Keys are copied to a list first because assigning
		// into a Dictionary while enumerating it invalidates the enumerator.
		if (total > 1) {
			List<string> keys = new List<string>();
			foreach (var prop in properties) {
				keys.Add(prop.Key);
			}
			for (int i = 0; i < keys.Count; i++) {
				properties[keys[i]] *= 1/total;
			}
			keys.Clear();
			foreach (var prop in colorProperties) {
				keys.Add(prop.Key);
			}
			for (int i = 0; i < keys.Count; i++) {
				colorProperties[keys[i]] *= 1 / total;
			}
		}
		// Material properties that no enabled key mentions keep whatever value they last had.
		foreach (var prop in properties) {
			skyMaterial.SetFloat(prop.Key, prop.Value);
		}
		foreach (var prop in colorProperties) {
			skyMaterial.SetColor(prop.Key, prop.Value);
		}
	}

	public static void SetInfluence (SkyProperties prop, float weight) {
		if (prop == null) {
			Debug.LogError("Try to set a null SkyProperties");
		}
		// Weights under 0.01 count as zero and drop the entry, so a faded-out effect stops
		// contributing.
		if (weight < 0.01f) {
			if (influences.ContainsKey(prop)) {
				influences.Remove(prop);
			}
			return;
		}
		else
		{
			if (influences.ContainsKey(prop)) {
				influences[prop] = weight;
			}
			else {
				influences.Add(prop, weight);
			}
		}
	}
	
	public static void ClearInfluences () {
		influences.Clear();
		// Also stops running effect coroutines, which would otherwise re-add their influence on
		// the next frame.
		main.StopAllCoroutines();
	}

	public static void PlaySkyEffect (SkyProperties prop, AnimationCurve curve, float duration, float delay) {
		main.StartCoroutine(main.PlaySkyEffectCoroutine(prop, curve, duration, delay));
	}

	public static void PlayFailSkyEffect (float duration, float delay) {
		PlaySkyEffect(main.fail, main.failCurve, duration, delay);
	}
	/// <summary>
	/// Waits delay seconds, then sets the weight to curve(t/duration) each frame for duration
	/// seconds and finishes at curve(1). A curve that ends near 0 removes the influence.
	/// </summary>
	System.Collections.IEnumerator PlaySkyEffectCoroutine (SkyProperties prop, AnimationCurve curve, float duration, float delay) {
		yield return new WaitForSeconds(delay);
		for (float t = 0; t < duration; t += Time.deltaTime) {
			float x = t / duration;
			float weight = curve.Evaluate(x);
			SetInfluence(prop, weight);
			yield return new WaitForEndOfFrame();
		}
		SetInfluence(prop, curve.Evaluate(1));
	}
}
