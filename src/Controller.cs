/*
 * Each frame this scales the Horizontal and Vertical axes by maxRange into the static cursorPos;
 * isEnable mirrors whether it is enabled.
 */
using UnityEngine;

public class Controller : MonoBehaviour {
	public float maxRange;

	public static Controller main;
	public static Vector2 cursorPos;
	public static bool isEnable;

	void Awake () {
		main = this;
	}

	void OnEnable () {
		isEnable = true;
	}

	void OnDisable () {
		isEnable = false;
	}

	void Update () {
		cursorPos = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical")) * maxRange;
	}
}
