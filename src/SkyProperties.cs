/*
 * Holds named float and colour shader values for the sky, each with an enable flag; Program.Props
 * fills one of each.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "Sky Properties", order = 53)]
public class SkyProperties : ScriptableObject {
	public List<Key> keys = new List<Key>();
	public List<ColorKey> coloKeys = new List<ColorKey>();

	[System.Serializable]
	public struct Key {
		public bool enable;
		public string label;
		public float value;
	}

	[System.Serializable]
	public struct ColorKey {
		public bool enable;
		public string label;
		public Color value;
	}
}
