/*
 * Scales the object with the audio spectrum. While the source plays, one of 64 spectrum bins is
 * remapped from sizeRemap.xy to sizeRemap.zw and smoothed into the uniform scale; the same bin
 * also drives a global shader float.
 */
using UnityEngine;

public class SpectrumToSize : MonoBehaviour {
	public Vector4 sizeRemap;
	public float smooth = 12;
	public int frequency;

	public float skyFactor;


	public AudioSource source;

	float[] samples = new float[64];

	float value;
	void Update () {
		if (source.isPlaying) {
			source.GetSpectrumData(samples, 0, FFTWindow.BlackmanHarris);
			float t = Mathf.InverseLerp(sizeRemap.x, sizeRemap.y, samples[frequency]);
			float v = Mathf.Lerp(sizeRemap.z, sizeRemap.w, t);
			value = Mathf.Lerp(value, v, Time.deltaTime * smooth);
			transform.localScale = Vector3.one * value;
			
			Shader.SetGlobalFloat("_SkyCenterColor", t * skyFactor);
		}
	}
}
