/*
 * Bit flags, so several spells can be held in one value.
 */
using UnityEngine;

[System.Flags]
public enum Spell {
	Wings = 1 << 0,
	Skate = 1 << 1,
	Star = 1 << 2
}
