// Stand-in for the Unity engine: rendering, sound, input and particles draw and play nothing; they keep what is set on them.
using System.Collections.Generic;

namespace UnityEngine {
	public class Material : Object {
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Material () { }
		public Material (Material source) {
			floats = new Dictionary<string, float>(source.floats);
			colors = new Dictionary<string, Color>(source.colors);
		}
		public void SetFloat (string name, float value) => floats[name] = value;
		public float GetFloat (string name) => floats.GetValueOrDefault(name);
		public void SetColor (string name, Color value) => colors[name] = value;
		public Color GetColor (string name) => colors.GetValueOrDefault(name);
		public bool SetPass (int pass) => true;
	}

	public static class Shader {
		internal static Dictionary<string, float> globals = new Dictionary<string, float>();
		public static void SetGlobalFloat (string name, float value) => globals[name] = value;
		public static float GetGlobalFloat (string name) => globals.GetValueOrDefault(name);
	}

	public class Mesh : Object { }

	public static class Graphics {
		public static List<(Mesh mesh, Matrix4x4[] matrices)> draws = new List<(Mesh, Matrix4x4[])>();
		public static void DrawMeshInstanced (Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices) => draws.Add((mesh, matrices));
	}

	public class AudioClip : Object { public float length; }

	public enum FFTWindow { BlackmanHarris }

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float pitch = 1;
		// Stands in for the sound device: what GetSpectrumData hands out.
		public float[] spectrum = new float[0];
		double start = double.PositiveInfinity;

		public bool isPlaying => clip != null && start <= AudioSettings.dspTime && AudioSettings.dspTime < start + clip.length / pitch;
		public void PlayScheduled (double time) => start = time;
		/// <summary>
		/// The channel and window are ignored and any sample count is accepted, unlike Unity, which
		/// wants a power of two from 64 to 8192.
		/// </summary>
		public void GetSpectrumData (float[] samples, int channel, FFTWindow window) => System.Array.Copy(spectrum, samples, System.Math.Min(spectrum.Length, samples.Length));
	}

	/// <summary>
	/// Follows the frame clock here, unlike Unity, where dspTime is the audio system's own clock.
	/// </summary>
	public static class AudioSettings { public static double dspTime => Time.time; }

	public static class Input {
		public static Dictionary<string, float> axes = new Dictionary<string, float>();
		public static float GetAxis (string axisName) => axes.GetValueOrDefault(axisName);
	}

	public class ParticleSystem : Component {
		public bool isPlaying;
		public void Play () => isPlaying = true;
	}

	public class CanvasGroup : Component { public float alpha = 1; }

	public class ExecuteAlways : System.Attribute { }
	public class CreateAssetMenuAttribute : System.Attribute { public string menuName; public int order; }
	public class TextAreaAttribute : System.Attribute { }
	public class ColorUsageAttribute : System.Attribute { public ColorUsageAttribute (bool showAlpha, bool hdr) { } }
}
