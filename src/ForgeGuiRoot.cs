using UnityEngine;

/// <summary>
/// Marks the root of the GUI.
/// 
/// This transform will always stay in place with the camera so as to keep
/// all GUI elements in place.
/// </summary>
public class ForgeGuiRoot : MonoBehaviour 
{
	/// <summary>
	/// This specifies whether this GUI has been loaded.
	/// If this is false, GUI can not respond to any events.
	/// 
	/// IMPORTANT NOTE: this only works properly if there's just one GUI in the scene.
	/// If more, all have to be loaded before we allow tutching. In this case, can just move
	/// the loaded var from the GuiRoot to the TouchHelper or smth alike.
	/// </summary>
	public static bool guiLoaded = false;

	/// <summary>
	/// The camera distance. Specifies how the GUI root will be placed in front of the camera.
	/// Camera_rootDistance
	/// </summary>
	public float cameraDistance = 5.0f;
	
	/// <summary>
	/// The reference width. This is the desired GUI resolution.
	/// </summary>
	public float referenceWidth = 960.0f;
	/// <summary>
	/// The reference height. This is the desired GUI resolution
	/// </summary>
	public float referenceHeight = 640.0f;
	/// <summary>
	/// The reference camera size. This is the desired camera size for this GUI.
	/// The actual camera size can be bigger or smaller in the scene, and we'll scale
	/// our GUI accordingly, so that all sprites are unpacked to the native size.
	/// </summary>
	public float referenceCameraSize = 5.0f;
	
	void Start() 
	{
		PlaceGui();
		guiLoaded = true;
	}
	
	private void PlaceGui()
	{
		// The root is repositioned every frame in LateUpdate, so it follows the camera after that
		// frame's movement.
		Camera mainCamera = Camera.mainCamera;
		
		if(mainCamera != null)
		{
			Vector3 cameraPosition = mainCamera.transform.position;
			cameraPosition.z += cameraDistance;
			
			transform.localPosition = cameraPosition;

			// Example: an orthographic size of 10 against a reference size of 5 scales the GUI by
			// 2, so sprites keep their on-screen pixel size.
			float cameraScale = mainCamera.orthographicSize / referenceCameraSize;
			transform.localScale = new Vector3(cameraScale, cameraScale, 1.0f);
		}
	}
	
	void LateUpdate () 
	{
		PlaceGui();
	}
}
