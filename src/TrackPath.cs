/*
 * Draws a track strip from instanced meshes every frame, in edit mode as well. A start mesh sits
 * at the object's transform, line meshes follow one unit apart from two units forward, and an end
 * mesh closes it; length sets how many.
 */
using UnityEngine;

[ExecuteAlways]
public class TrackPath : MonoBehaviour {
	public Mesh start;
	public Mesh end;
	public Mesh line;

	public Material trackMaterial;

	public int length;

	void Update () {
		Render();
	}
	
	void Render () {
		Matrix4x4 matrix = transform.localToWorldMatrix;
		trackMaterial.SetPass(0);
		Graphics.DrawMeshInstanced(start, 0, trackMaterial, new Matrix4x4[1] { matrix });
		Matrix4x4[] mats = new Matrix4x4[length];
		for (int i = 0; i < length-1; i++) {
			mats[i] = matrix * Matrix4x4.Translate(Vector3.forward * (i + 2));
		}
		Graphics.DrawMeshInstanced(line, 0, trackMaterial, mats);
		matrix *= Matrix4x4.Translate(Vector3.forward * (length-1 + 2));
		Graphics.DrawMeshInstanced(end, 0, trackMaterial, new Matrix4x4[1] { matrix });
	}
}
