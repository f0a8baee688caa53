/*
 * Builds and updates an in-scene display for 8-bit paletted frames. Create makes a renderer-less
 * plane for touch input and one or two 256x256 point-filtered textures on quads. For width 320 it
 * also adds four 64x64 side textures for the columns past 256. UpdateWithPixel8Data maps a
 * width*height byte buffer through a palette into those textures, splitting each row across them,
 * and OnGUI_Render draws the same textures into a GUI rectangle in the same layout. Create must
 * run first, since every other method reads the arrays and sizes it sets.
 */
using System;
using UnityEngine;
public class PresentationSurface : MonoBehaviour
{
	public int width {get; private set;}
	public int height {get; private set;}

	// Can touch this thing
	public GameObject go_Touch;
	
	/// <summary>
	/// Every plane is this tall in local units and widths scale from it by width/height, so 320x200
	/// gives a PlaneWidth of 16.
	/// </summary>
	public static float NominalPlaneHeight { get { return 10f; } }
	public float PlaneWidth { get { return PresentationSurface.NominalPlaneHeight * width / height; } }
	
	/// <summary>
	/// Indexed left to right; it holds two textures only when width is 512.
	/// </summary>
	private Texture2D[] t2d_mains256;
	/// <summary>
	/// Created only for width 320 and null otherwise, which SetRenderersEnabled checks before use.
	/// </summary>
	private Texture2D[] t2d_aux64;

	/// <summary>
	/// Parent of every display quad, so the 320 layout can shift them all together.
	/// </summary>
	private GameObject allSurfaces;
	private GameObject[] go_quads256;
	private GameObject[] go_quad64s;

	/// <summary>
	/// Gives a new texture random opaque pixels until the first frame is uploaded; Apply pushes the
	/// pixels to the GPU.
	/// </summary>
	public static void FillWithNoise(Texture2D t2d) {
		var colors = t2d.GetPixels32();
		for (int i = 0; i < colors.Length; i++) {
			colors[i] = new Color32((byte)UnityEngine.Random.Range(0,256),(byte)UnityEngine.Random.Range(0,256),(byte)UnityEngine.Random.Range(0,256),255);
		}
		t2d.SetPixels32(colors);
		t2d.Apply();
	}

	/// <summary>
	/// Corners follow the plane size from PlaneWidth, centred on this object; with 256x256 they sit
	/// at (-5,5) and (5,-5) from it.
	/// </summary>
	public Vector3 UpperLeftCorner { get { return transform.position + new Vector3(-PresentationSurface.NominalPlaneHeight*0.5f*width/height,PresentationSurface.NominalPlaneHeight*0.5f); } }
	public Vector3 LowerRightCorner { get { return transform.position + new Vector3(PresentationSurface.NominalPlaneHeight*0.5f*width/height,-PresentationSurface.NominalPlaneHeight*0.5f); } }
	
	/// <summary>
	/// Logs errors for unsupported sizes but still builds the surface. Widths above 256 need height
	/// 256 and must be 320 or 512, while widths up to 256 use a single texture that shows only its
	/// used corner.
	/// </summary>
	public static PresentationSurface Create(int width, int height) {
		var result = new GameObject(string.Format("PresentationSurface.Create({0},{1});",width,height)).AddComponent<PresentationSurface>();
		result.width = width;
		result.height = height;
		
		// Legal width values: 256, 320, 512
		if (width > 256) {
			if (width != 320 && width != 512) {
				Debug.LogError("PresentationSurface: bad width: width above 256 must be 320 or 512!");
			}
			// Super Widescreen mode
			if (height != 256) {
				Debug.LogError("PresentationSurface: bad height: width above 256 requires height == 256!");
			}
		}
		if (height > 256) {
			Debug.LogError("PresentationSurface: bad height: must be 256 or less!");
		}

		result.allSurfaces = new GameObject();
		result.allSurfaces.transform.parent = result.transform;
		result.allSurfaces.transform.position = Vector3.zero;
		
		// PLACE A [COLLIDER ONLY] PLANE IN THE GAME SCENE
		result.go_Touch = GameObject.CreatePrimitive(PrimitiveType.Plane);
		result.go_Touch.transform.parent = result.transform;
		result.go_Touch.transform.localPosition = Vector3.zero;
		
		// The touch plane is sized to the surface aspect even when the visible quads use a
		// different layout.
		result.go_Touch.transform.localScale = new Vector3(result.PlaneWidth,PresentationSurface.NominalPlaneHeight,1);
		
		// Get rid of renderer!
		UnityEngine.Object.Destroy(result.go_Touch.GetComponent<Renderer>());
		
		int numMain = 1;
		if (width == 512) numMain = 2;
		
		result.t2d_mains256 = new Texture2D[numMain];
		result.go_quads256 = new GameObject[numMain];
		
		for (int i = 0; i < numMain; i++) {
			// 256x256 Texture
			result.t2d_mains256[i] = new Texture2D(256,256,TextureFormat.RGBA32,false);
			result.t2d_mains256[i].filterMode = FilterMode.Point;
			result.t2d_mains256[i].wrapMode = TextureWrapMode.Clamp;
			PresentationSurface.FillWithNoise(result.t2d_mains256[i]);
			result.go_quads256[i] = GameObject.CreatePrimitive(PrimitiveType.Plane);
			result.go_quads256[i].AddComponent<PlaneInvertedUVs>();
			result.go_quads256[i].name = "go_quad256";
			result.go_quads256[i].transform.parent = result.allSurfaces.transform;
			result.go_quads256[i].transform.localScale = Vector3.one * PresentationSurface.NominalPlaneHeight;
			// Centres the quads on the parent. With one quad the offset is 0; with two, i=0 gives
			// -0.5 and i=1 gives +0.5 plane heights, placing them side by side.
			result.go_quads256[i].transform.localPosition = Vector3.right * (0.5f*(numMain-1) + i - numMain/2) * PresentationSurface.NominalPlaneHeight;
			result.go_quads256[i].GetComponent<Renderer>().material.mainTexture = result.t2d_mains256[i];
			// Only go_Touch keeps a collider, so touches hit that one plane.
			UnityEngine.Object.Destroy(result.go_quads256[i].GetComponent<Collider>());
		}
				
		if (width == 512) {
			// DONE: Nothing more to do.
		} else if (width == 320) {
			
			int numAux = 4;
			
			result.t2d_aux64 = new Texture2D[numAux];
			result.go_quad64s = new GameObject[numAux];
			
			for (int i = 0; i < numAux; i++) {
				// 64x64 Texture
				result.t2d_aux64[i] = new Texture2D(64,64,TextureFormat.RGBA32,false);
				result.t2d_aux64[i].filterMode = FilterMode.Point;
				result.t2d_aux64[i].wrapMode = TextureWrapMode.Clamp;
				PresentationSurface.FillWithNoise(result.t2d_aux64[i]);
				result.go_quad64s[i] = GameObject.CreatePrimitive(PrimitiveType.Plane);
				result.go_quad64s[i].name = string.Format("go_quad64s[{0}]",i);
				result.go_quad64s[i].AddComponent<PlaneInvertedUVs>();
				result.go_quad64s[i].GetComponent<Renderer>().material.mainTexture = result.t2d_aux64[i];
				result.go_quad64s[i].transform.parent = result.allSurfaces.transform;
				result.go_quad64s[i].transform.localScale = Vector3.one * 2.5f;
				// Each side quad is a quarter of the main quad's scale (2.5) and sits at x 6.25,
				// just right of the main quad's edge at 5. Its y runs 3.75, 1.25, -1.25, -3.75,
				// stacking the four top to bottom.
				result.go_quad64s[i].transform.localPosition = Vector3.right * PresentationSurface.NominalPlaneHeight*0.625f + Vector3.up * (PresentationSurface.NominalPlaneHeight*0.375f - i * PresentationSurface.NominalPlaneHeight * 0.25f);
				UnityEngine.Object.Destroy(result.go_quad64s[i].GetComponent<Collider>());
			}
			// The main and side quads together span -5 to 7.5, so shifting left by 1.25 centres
			// the whole row.
			result.allSurfaces.transform.localPosition = Vector3.left*PresentationSurface.NominalPlaneHeight*0.125f;
		} else {
			// For widths up to 256 only the used part of the 256x256 texture is mapped, so 200x150
			// gives a scale of about 0.78 by 0.59. A surface wider than it is tall also stretches
			// the quad to PlaneWidth.
			result.go_quads256[0].GetComponent<Renderer>().material.mainTextureScale = new Vector2(width/256f,height/256f);
			if (width > height) {
				result.go_quads256[0].transform.localScale = new Vector3(result.PlaneWidth,PresentationSurface.NominalPlaneHeight,1);
			}
		}
		
		return result;
	}
	
	// @pixel8Data: length MUST be (width*height)
	public void UpdateWithPixel8Data(byte[] pixel8Data, Color32[] palette) {
		// Rows of pixel8Data are width bytes long, and each 256-wide texture takes its own
		// 256-column slice while adjust skips the rest of the row. For 512, texture 1 starts at
		// byte 256 and both skip 256 per row; for 320, adjust is 64, leaving columns 256-319 for
		// the side textures.
		int widthFirst = Mathf.Min(256,width);
		int adjust = width - widthFirst;
		if (adjust < 0) adjust = 0;
		for (int i = 0; i < t2d_mains256.Length; i++) {
			Color32[] colors = t2d_mains256[i].GetPixels32();
			int from = i * 256;
			for (int y = 0; y < height; y++) {
				for (int x = 0; x < widthFirst; x++) {
					// y<<8 is y*256, the texture row stride, so source row y goes to texture row
					// y.
					colors[x + (y<<8)] = palette[pixel8Data[from++]];
				}
				from += adjust;
			}
			t2d_mains256[i].SetPixels32(colors);
			t2d_mains256[i].Apply();
		}
		if (width == 320) {
			// Starts at column 256 of row 0; after 64 bytes, adding 256 reaches column 256 of the
			// next 320-byte row. Because a keeps running between textures, the four take rows
			// 0-63, 64-127 and so on.
			int a = widthFirst;
			for (int aux = 0; aux < 4; aux++) {
				Color32[] colors = t2d_aux64[aux].GetPixels32();
				for (int y = 0; y < 64; y++) {
					for (int x = 0; x < 64; x++) {
						colors[x + (y<<6)] = palette[pixel8Data[a++]];
					}
					a+= widthFirst;
				}
				t2d_aux64[aux].SetPixels32(colors);
				t2d_aux64[aux].Apply();
			}
		}
	}
	
	/// <summary>
	/// Shows or hides only the visible quads; the touch plane has no renderer and keeps its
	/// collider either way.
	/// </summary>
	public void SetRenderersEnabled(bool enabled) {
		for (int i = 0; i < go_quads256.Length; i++) {
			if (go_quads256[i] != null && go_quads256[i].GetComponent<Renderer>() != null) {
				go_quads256[i].GetComponent<Renderer>().enabled = enabled;
			}
		}
		if (go_quad64s != null) {
			foreach (var go in go_quad64s) {
				if (go.GetComponent<Renderer>() != null)
					go.GetComponent<Renderer>().enabled = enabled;
			}
		}
	}
	
	public void OnGUI_Render(Rect r) {
		// Lowers depth so these textures draw in front of other OnGUI content; the matching
		// increase at the end restores it.
		GUI.depth -= 10;
		
		// In wide modes each main texture takes a square of r.width/2 for 512 or 0.8*r.width for
		// 320, and for 320 the side textures fill the last 0.2 of the width as four stacked
		// squares.
		if (width > 256 && height == 256) {
			for (int i = 0; i < t2d_mains256.Length; i++) {
				Rect rr = r;
				if (width == 512) rr.width *= 0.5f;
				if (width == 320) rr.width *= 0.8f;
				rr.x += i * rr.width;
				rr.height = rr.width;
				GUI.DrawTexture(rr,t2d_mains256[i]);
			}
			if (width == 320) {
				for (int j = 0; j < 4; j++) {
					Rect rr = r;
					rr.x += rr.width*0.8f;
					rr.width *= 0.2f;
					rr.height = rr.width;
					rr.y += j * rr.width;
					GUI.DrawTexture(rr,t2d_aux64[j]);
				}
			}
		} else {
			Rect rr = r;
			// Height follows the aspect ratio, and the uv rect takes width/256 by height/256 of
			// the texture, offset so its top edge sits at 1.
			rr.height = rr.width * height/width;
			Rect uv = new Rect(0,0,width/256f,height/256f);
			uv.y += 1-uv.height;
			GUI.DrawTextureWithTexCoords(rr,t2d_mains256[0],uv);
		}
		
		GUI.depth += 10;
	}
}
