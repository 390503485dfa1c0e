/*
 * Runs in the editor and at runtime to draw two bands around its own transform: the one the game
 * camera's centre is clamped to, and the wider one a max-size view can show, corrected for a
 * chosen parallax layer. Start reads the limits from the GameCamera prefab in Resources and picks
 * the layer by index. The correction is recomputed whenever parallaxIndex changes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GameCameraRef : MonoBehaviour {
	
	// CAMERA
	private float topLimit;
	private float bottomLimit;
	
	private float maxViewable;
	private float minViewable;
	
	private float topParallaxCorrection;
	private float bottomParallaxCorrection;
	
	// PARALLAX
	private int _parallaxIndex;
	private Parallax _parallax;
	
	public string[] _parallaxNames;
	
	void Start ()
	{
		GameCamera cameraScript = ((GameObject)Resources.Load ("Common/Actors/GameCamera")).GetComponent<GameCamera>();
		topLimit = cameraScript.topPositionLimit;
		bottomLimit = cameraScript.bottomPositionLimit;
		
		// orthographicSize is half the view height, so with the centre at a limit and zoom at
		// maxSize, the view reaches maxSize beyond that limit.
		maxViewable = topLimit +  cameraScript.maxSize;
		minViewable = bottomLimit -  cameraScript.maxSize;
		
		topParallaxCorrection = 0f;
		bottomParallaxCorrection = 0f;
		
		// PARALLAX
		_parallaxNames = new string[] {"Parallax1", "GameLayer", "Parallax2", "Parallax3", "Parallax4", "Parallax5"};
		
		// Replaces any inspector names; index 1 selects the object named GameLayer. The named
		// object must exist in the scene, or GameObject.Find returns null.
		_parallaxIndex = 1;
		_parallax = GameObject.Find (_parallaxNames[_parallaxIndex]).GetComponent<Parallax>();
		
		this.updateParallaxCorrection();
	}
	
	void Update()
	{}
	
	/// <summary>
	/// Scales both limits by 1 minus the layer's parallaxFactor; for example, factor 0.25 and
	/// topLimit 8 give a correction of 6.
	/// </summary>
	protected void updateParallaxCorrection (){
		
		float invBase = 1 - _parallax.parallaxFactor;
		
		topParallaxCorrection = topLimit * invBase;
		bottomParallaxCorrection = bottomLimit * invBase;
	}
	
	
	// PARALLAX
	public int parallaxIndex
	{
		get { return _parallaxIndex;}
		// Re-finds the layer and correction only when the index actually changes; the index must
		// stay within the six names.
		set {
			if( _parallaxIndex != value ) {
				_parallaxIndex = value;
				_parallax = GameObject.Find (_parallaxNames[_parallaxIndex]).GetComponent<Parallax>();
				this.updateParallaxCorrection();
			}
		}
	}
	
	protected void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Vector3 start = new Vector3 (transform.position.x - 1000, transform.position.y + topLimit, 0f);
		Vector3 end = new Vector3 (transform.position.x + 1000,  transform.position.y + topLimit, 0f);
		Gizmos.DrawLine(start, end);
		
		Gizmos.color = Color.red;
		Vector3 startBottom = new Vector3 (transform.position.x - 1000, transform.position.y + bottomLimit, 0f);
		Vector3 endBottom = new Vector3 (transform.position.x + 1000,  transform.position.y + bottomLimit, 0f);
		Gizmos.DrawLine(startBottom, endBottom);
		
		// The magenta lines show the viewable band shifted by the parallax correction.
		Gizmos.color = Color.magenta;
		Vector3 startMaxViewable = new Vector3 (transform.position.x - 1000, transform.position.y + maxViewable - topParallaxCorrection, 0f);
		Vector3 endMaxViewable = new Vector3 (transform.position.x + 1000,  transform.position.y + maxViewable - topParallaxCorrection, 0f);
		Gizmos.DrawLine(startMaxViewable, endMaxViewable);
		
		Gizmos.color = Color.magenta;
		Vector3 startMinViewable = new Vector3 (transform.position.x - 1000, transform.position.y + minViewable - bottomParallaxCorrection, 0f);
		Vector3 endMinViewable = new Vector3 (transform.position.x + 1000,  transform.position.y + minViewable - bottomParallaxCorrection, 0f);
		Gizmos.DrawLine(startMinViewable, endMinViewable);
	}
}
