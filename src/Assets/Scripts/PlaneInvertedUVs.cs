using UnityEngine;

// turns its plane's texture the right way up (flips the mesh's v coordinates)
public class PlaneInvertedUVs : MonoBehaviour {
	void Awake() {
		MeshFilter mf = GetComponent<MeshFilter>();
		if (mf == null || mf.mesh == null) { return; }
		Vector2[] uv = mf.mesh.uv;
		if (uv == null) { return; }
		for (int i = 0; i < uv.Length; i++) {
			uv[i].y = 1f - uv[i].y;
		}
		mf.mesh.uv = uv;
	}
}
