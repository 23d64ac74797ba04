// Stand-in for the Unity engine: objects, components and the scene hierarchy. PlayerLoop runs them.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public string name = "";

		public static GameObject Instantiate (GameObject original) {
			var woken = new List<MonoBehaviour>();
			GameObject copy = Copy(original, null, woken);
			foreach (var b in woken) PlayerLoop.Wake(b);
			return copy;
		}
		static GameObject Copy (GameObject original, Transform parent, List<MonoBehaviour> woken) {
			var go = new GameObject(original.name);
			Transform t = go.transform, o = original.transform;
			t.position = o.position;
			t.rotation = o.rotation;
			t.localScale = o.localScale;
			t.SetParent(parent, true);
			foreach (var c in original.components) {
				// MemberwiseClone is shallow. Reference fields such as a UnityEvent stay shared
				// with the original, and references to the original's own objects keep pointing
				// there, unlike Unity's Instantiate.
				var k = (Component)c.MemberwiseClone();
				k.gameObject = go;
				go.components.Add(k);
				if (k is MonoBehaviour b) woken.Add(b);
			}
			foreach (var child in o.children) Copy(child.gameObject, t, woken);
			return go;
		}
	}

	public class GameObject : Object {
		public Transform transform;
		internal List<Component> components = new List<Component>();
		bool prefab;

		// A prefab is an asset: the frame call does not run it, only its Instantiate copies.
		public GameObject (string name = "", bool prefab = false) {
			this.name = name;
			this.prefab = prefab;
			transform = new Transform { gameObject = this };
		}
		public T AddComponent<T> () where T : Component, new() {
			var c = new T { gameObject = this };
			components.Add(c);
			if (!prefab && c is MonoBehaviour b) PlayerLoop.Wake(b);
			return c;
		}
		public T GetComponentInChildren<T> () => GetComponentsInChildren<T>().FirstOrDefault();
		public T[] GetComponentsInChildren<T> () => components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponentInChildren<T> () => gameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T> () => gameObject.GetComponentsInChildren<T>();
		internal void Send (string message) => GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
	}

	// Keeps world values; SetParent only records the hierarchy, so a parent does not move its children.
	public class Transform : Component {
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		Transform parent;
		internal List<Transform> children = new List<Transform>();

		public int childCount => children.Count;
		public Transform GetChild (int index) => children[index];
		public void SetParent (Transform p, bool worldPositionStays) {
			parent?.children.Remove(this);
			parent = p;
			p?.children.Add(this);
		}
		public void Translate (Vector3 v) => position += rotation * v;
		public void RotateAround (Vector3 point, Vector3 axis, float angle) {
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public Vector3 eulerAngles => rotation.eulerAngles;
		public Matrix4x4 localToWorldMatrix => Matrix4x4.TRS(position, rotation, localScale);
	}

	public class Behaviour : Component {
		bool on = true;
		internal bool started;
		public bool enabled {
			get => on;
			set { if (on != value) { on = value; Send(value ? "OnEnable" : "OnDisable"); } }
		}
	}

	public class MonoBehaviour : Behaviour {
		public Coroutine StartCoroutine (IEnumerator routine) {
			var c = new Coroutine { owner = this, routine = routine };
			PlayerLoop.coroutines.Add(c);
			PlayerLoop.Step(c);
			return c;
		}
		public void StopAllCoroutines () => PlayerLoop.coroutines.RemoveAll(c => c.owner == this);
	}

	public class ScriptableObject : Object {
		public static T CreateInstance<T> () where T : ScriptableObject, new() => new T();
	}
}
