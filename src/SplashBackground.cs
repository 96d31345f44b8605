/*
 * A full-screen splash background that, in play mode, loads an hd or sd texture atlas into a
 * material built from the given shader and sizes its object to the main camera. ExecuteInEditMode
 * makes the editor run its callbacks outside play mode too, but Awake only loads while playing.
 * Load must come before Reset, because Reset reads the loaded texture's size.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SplashBackground : MonoBehaviour {
	public string ____________________________________________a;
	[SerializeField] private Shader shader;
	[SerializeField] private bool editorUseHD;
	private bool prevEditorUseHD;

	
	private Material material;

	
	private void Awake(){
		if(Application.isPlaying){
			Load();
			Reset();
		}
	}
	
	private void Start(){
		
	}
	
	private void EditorInit(){
		
	}
	
	private void OnEditorUpdate() {
		
	}
	
	
	private void Load(){
		string resolutionSuffix = UseHD() ? "hd" : "sd";
		string imageName = "splashscreenbackground_" + resolutionSuffix;
		
		// An existing material is reused, so calling Load again does not create another one.
		if(material == null){
			material = new Material(shader);
			material.name = "SplashBackgroundMaterial";
		}

		BinaryAtlasLoader.Load(material, imageName, false, false);
	}
	
	private bool UseHD() {
		// On iOS, hd is used when the screen is taller than 768 pixels; in the editor the
		// editorUseHD flag decides; on any other platform sd is used.
		if(Application.platform == RuntimePlatform.IPhonePlayer) {
			return Screen.height > 768;
		} else if(Application.isEditor) {
			return editorUseHD;
		} else {
			return false;
		}
	}
	
	private void Reset(){
		// The editor also calls Reset in edit mode, where nothing was loaded.
		if(material == null)
			return;
		renderer.sharedMaterial = material;
		Camera camera = Camera.main;
		
		Vector3 scale = Vector3.one;
		// With orthographicSize 5 the height is 10. A 2048×1024 texture has aspect 2, so the width
		// is 20, and after doubling the scale is (40, 20, 2).
		scale.y = camera.orthographicSize * 2f;
		float textureWidth = material.mainTexture.width;
		float textureHeight = material.mainTexture.height;
		float aspect = textureWidth / textureHeight;
		scale.x = scale.y * aspect;
		

		transform.localScale = scale * 2f;
	}
	
	
	private void OnDestroy() {
		
	}
}
