/*
 * Provides one 512x512 RGBA texture as a free-form drawing canvas, shown in the scene on a quad
 * sized width by height and, through OnGUI_Render, in a GUI rectangle. Create builds the
 * renderer-less touch plane, the black texture and a four-vertex mesh whose UVs cover only the
 * width/512 by height/512 corner. It also copies a material from the Unlit resource. Pixels
 * written into t2d reach the quad through that material and the GUI view through
 * DrawTextureWithTexCoords.
 */
using UnityEngine;

public class PresentationSurface2 : MonoBehaviour {
	public const float NominalPlaneHeight = 10f;
	
	public int width {get; private set;}
	public int height {get; private set;}
	
	// Can touch this thing
	public GameObject go_Touch {get; private set;}
	
	// Can display things here
	public Texture2D t2d {get; private set;}
	
	// Shader stuff
	private Material mtl;
	private MeshRenderer mr;

	public float PlaneWidth { get { return NominalPlaneHeight * width / height; } }
	public Vector3 UpperLeftCorner { get { return transform.position + new Vector3(-PresentationSurface2.NominalPlaneHeight*0.5f*width/height,PresentationSurface2.NominalPlaneHeight*0.5f); } }
	public Vector3 LowerRightCorner { get { return transform.position + new Vector3(PresentationSurface2.NominalPlaneHeight*0.5f*width/height,-PresentationSurface2.NominalPlaneHeight*0.5f); } }
	
	public static PresentationSurface2 Create(int width, int height) {
		var result = new GameObject(string.Format("PresentationSurface2.Create({0},{1});",width,height)).AddComponent<PresentationSurface2>();
		result.width = width;
		result.height = height;
		
		// PLACE A [COLLIDER ONLY] PLANE IN THE GAME SCENE
		result.go_Touch = GameObject.CreatePrimitive(PrimitiveType.Plane);
		result.go_Touch.transform.parent = result.transform;
		result.go_Touch.transform.localPosition = Vector3.zero;
		result.go_Touch.transform.localScale = new Vector3(result.PlaneWidth,PresentationSurface2.NominalPlaneHeight,1);
		
		// Get rid of renderer!
		UnityEngine.Object.Destroy(result.go_Touch.GetComponent<Renderer>());
		
		// Create our "canvas" ...
		// Draw to this thing HOW EVER YOU WANT.
		int MAXTEXTURE = 512;
		// Width and height must not exceed 512, or the UVs run past the texture edge and clamping
		// repeats the border pixels.
		result.t2d = new Texture2D(MAXTEXTURE,MAXTEXTURE,TextureFormat.RGBA32,false);
		Color32[] colors = result.t2d.GetPixels32();
		for (int i = 0; i < colors.Length; i++) {
			colors[i] = new Color32(0,0,0,255);
		}
		result.t2d.SetPixels32(colors);
		result.t2d.Apply();
		result.t2d.wrapMode = TextureWrapMode.Clamp;
		result.t2d.filterMode = FilterMode.Point;

		// Fractions of the canvas in use; 320x200 gives 0.625 by 0.390625.
		float innerWidth = (float)result.width/MAXTEXTURE;
		float innerHeight = (float)result.height/MAXTEXTURE;
		
		GameObject MyQuad = new GameObject("MyQuad");
		MyQuad.transform.parent = result.transform;
		MyQuad.transform.position = Vector3.zero;
		// Scales the unit mesh built below to the same size as go_Touch.
		MyQuad.transform.localScale = new Vector3(NominalPlaneHeight*width/height,NominalPlaneHeight,1);
		MeshFilter meshFilter = (MeshFilter)MyQuad.AddComponent(typeof(MeshFilter));
		result.mr = MyQuad.AddComponent<MeshRenderer>();

		meshFilter.mesh.vertices = new Vector3[] {
	        new Vector3(-0.5f,0.5f,0),
			new Vector3(0.5f,0.5f,0),
			new Vector3(0.5f,-0.5f,0),
			new Vector3(-0.5f,-0.5f,0)
		};
		meshFilter.mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
		// The upper-left vertex gets UV (0,0), so texture row 0 shows at the top of the quad and
		// rows increase downward.
		meshFilter.mesh.uv = new Vector2[] {
			new Vector2(0,0),
			new Vector2(innerWidth,0),
			new Vector2(innerWidth,innerHeight),
			new Vector2(0,innerHeight)
		};
		// Copies the loaded material, so setting mainTexture leaves the shared asset unchanged.
		result.mtl = new Material(Resources.Load<Material>("Materials/Unlit"));
		result.mtl.mainTexture = result.t2d;
		result.mr.material = result.mtl;

		return result;
	}
	
	public void SetTextureFilterMode(FilterMode fm) {
		t2d.filterMode = fm;
	}
	
	public void SetRenderersEnabled(bool enabled) {
		mr.enabled = enabled;
	}
	
	public void OnGUI_Render(Rect r) {
		GUI.depth -= 10;
		
		{
			Rect rr = r;
			rr.height = rr.width * height/width;
			// The negative height flips the sampled region so row 0 lands at the top, matching the
			// mesh UVs.
			Rect uv = new Rect(0,((float)height)/512,((float)width)/512,-((float)height)/512);
		    GUI.DrawTextureWithTexCoords(rr,t2d,uv);
		}
		
		GUI.depth += 10;
	}
}
