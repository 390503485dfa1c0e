/*
 * Mirrors the game camera's position and orthographic size every frame while rendering at half the
 * screen resolution. The render texture is shown on the first child, which is scaled to cover the
 * view.
 */
using UnityEngine;

public class LowResCamera : MonoBehaviour
{
	private GameCamera gameCamera;
	private Transform renderTarget;
	private RenderTexture renderTexture;
	
	void Start()
	{
		gameCamera = FindObjectOfType(typeof(GameCamera)) as GameCamera;
		renderTarget = transform.GetChild(0);
		
		transform.position = gameCamera.transform.position;
		
		camera.orthographicSize = gameCamera.camera.orthographicSize;
		
		// The scale is relative to a size of 5; a size of 10 gives a ratio of 2, so the target
		// becomes aspect×2 wide and 2 deep with y unchanged.
		float ratio = camera.orthographicSize/5.0f;
		
		renderTarget.localScale = new Vector3(camera.aspect*ratio, renderTarget.localScale.y, ratio);
		
		// Make it low resolution.
		int width = Mathf.RoundToInt(Screen.width * 0.5f);
		// Half resolution, for example 1920×1080 becomes 960×540, with no depth buffer (0).
		int height = Mathf.RoundToInt(Screen.height * 0.5f);
	
		renderTexture = new RenderTexture(width, height, 0);
		
		camera.targetTexture = renderTexture;
		// sharedMaterial changes the material used by every renderer that shares it.
		renderTarget.renderer.sharedMaterial.mainTexture = renderTexture;
	}
	
	void Update()
	{
		transform.position = gameCamera.transform.position;
		camera.orthographicSize = gameCamera.camera.orthographicSize;

		// Update ratio.
		float ratio = camera.orthographicSize/5.0f;

		renderTarget.localScale = new Vector3(camera.aspect*ratio, renderTarget.localScale.y, ratio);
	}
	
	void OnDestroy()
	{
		// A render texture created in code is not freed with its camera, so it is destroyed here.
		Destroy(renderTexture);
		renderTexture = null;
	}
}
