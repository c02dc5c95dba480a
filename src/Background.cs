/*
 * Moves the background camera between three marker cameras (home, menu, game) with one reusable
 * UIAnimation that Update steps by hand. Awake puts the camera at the first marker and deactivates
 * all three markers, so only their transforms are used. For a 3:4 screen it also moves the camera
 * and the first marker to x = 0.06. In background prerender mode, Update marks the prerendered
 * background dirty on the first frame and on every frame while a move runs.
 */
using UnityEngine;

public class Background : MonoBehaviour {

	/// <summary>
	/// All three Define methods share this animation and Clear it before redefining it, so starting
	/// a move replaces the one before.
	/// </summary>
	public UI.UIAnimation curAnim;

	public Camera bgCamera;
	public Camera rttCamera;
	
	public Camera bgCameraPos1;
	public Camera bgCameraPos2;
	public Camera bgCameraPos3;
	
	public GameObject sceneRoot;
	
	/// <summary>
	/// Set to 1 in Awake, so the first Update marks the prerendered background dirty once even with
	/// no move running.
	/// </summary>
	int initialFrame;
	
	/// <summary>
	/// True from the start of a move until its completion callback, and read through
	/// animationsIsRunning.
	/// </summary>
	bool needToUpdateCamera =false;
	public Matrix4x4 projectionMatrix;




	/// <summary>
	/// When true, each Define method skips the move and calls done after WaitForSeconds(1).
	/// </summary>
	bool noAnims=false;
	#region singleton
	public static Background instance = null;
	
	void Awake(){
		instance = this;
		if(curAnim== null){
			curAnim = gameObject.AddComponent<UI.UIAnimation>();
		}

		// Snaps to the home marker before the markers are deactivated.
		bgCamera.transform.position = bgCameraPos1.transform.position;
		
		 
		/// THIS IS IMPORTANT ITS DEFAULTING  
		bgCameraPos1.gameObject.SetActive(false);
		bgCameraPos2.gameObject.SetActive(false);
		bgCameraPos3.gameObject.SetActive(false);
		
		initialFrame = 1;
		
		projectionMatrix = bgCamera.projectionMatrix;
		
		// r is the gap between the screen aspect and 3:4. A 768x1024 screen gives 0.75 vs 0.75, r
		// = 0, so the shift applies. A 640x1136 screen gives about 0.563, r ≈ 0.19, so nothing
		// changes. Because the first marker is shifted as well, later moves home also go to x =
		// 0.06.
		float r1 = (float)Screen.width/Screen.height;
		float r2 = 3.0f/4.0f;//width/height
		float r = Mathf.Abs(Mathf.Max(r1,r2) - Mathf.Min(r1,r2));
		if(r<=0.001f){
			Vector3 newPos = bgCameraPos1.transform.localPosition;
			newPos.x = 0.06f;
			bgCamera.transform.localPosition = newPos;
			bgCameraPos1.transform.localPosition = newPos;
		}else{

		}	
	}
	#endregion
	void Start () {
		SetAtPos1();
	}
	
	public void SetAtPos1(){
		bgCamera.transform.position = bgCameraPos1.transform.position;
	}
	
	/// <summary>
	/// Builds a one-second EaseInOutSinus move that animates only local x and y, from the camera's
	/// current spot (key 0) to the home marker (key 1). done may be null.
	/// </summary>
	public void DefineAnimationToHomePositionAndPlay(System.Action done){
		if(noAnims){
			WorkerAction.WaitForSeconds(1, done);
			return;
		}
		
		if(curAnim ==null){
			curAnim = gameObject.AddComponent<UI.UIAnimation>();
		}
		needToUpdateCamera =true;
		NowPlaying();
		curAnim.Clear();
		curAnim.target = bgCamera.gameObject;
		curAnim.ease = EaseType.EaseInOutSinus;
		curAnim.Position(0 );
		curAnim.duration = 1f;
		curAnim.InsertKey_Position(0 , new Vector2(bgCamera.transform.localPosition.x,bgCamera.transform.localPosition.y ),EaseType.EaseLinear);
		curAnim.InsertKey_Position(1 , new Vector2(bgCameraPos1.transform.localPosition.x,bgCameraPos1.transform.localPosition.y ),EaseType.EaseLinear);// this can be linear
		curAnim.EndDefine();
		// The completion callback clears the running flag before calling done, so prerender
		// dirtying stops when the move ends.
		curAnim.PlayFromStart(null,delegate() {
			needToUpdateCamera =false;
			if(done!=null)done();
		});
	}

	void NowPlaying(){
	}
	
	/// <summary>
	/// Same pattern as the home move, but its target is the second marker.
	/// </summary>
	public void DefineAnimationToMenu2PositionAndPlay(System.Action done){
		if(noAnims){
			WorkerAction.WaitForSeconds(1, done);
			return;
		}
		
		if(curAnim ==null){
			curAnim = gameObject.AddComponent<UI.UIAnimation>();
		}
		needToUpdateCamera =true;
		NowPlaying();
		curAnim.Clear();
		curAnim.target = bgCamera.gameObject;
		curAnim.ease = EaseType.EaseInOutSinus;
		curAnim.Position(0 );
		curAnim.duration = 1f;
		curAnim.InsertKey_Position(0 , new Vector2(bgCamera.transform.localPosition.x,bgCamera.transform.localPosition.y ),EaseType.EaseLinear);
		curAnim.InsertKey_Position(1 , new Vector2(bgCameraPos2.transform.localPosition.x,bgCameraPos2.transform.localPosition.y ),EaseType.EaseLinear);// this can be linear
		curAnim.EndDefine();
		curAnim.PlayFromStart(null,delegate() {
			needToUpdateCamera =false;
			if(done!=null)done();
		});
		
	}
	
	/// <summary>
	/// Same pattern again, with the third marker as its target.
	/// </summary>
	public void DefineAnimationToGamePositionAndPlay(System.Action done){
		if(noAnims){
			WorkerAction.WaitForSeconds(1, done);
			return;
		}
		
		if(curAnim ==null){
			curAnim = gameObject.AddComponent<UI.UIAnimation>();
		}
		needToUpdateCamera =true;
		NowPlaying();
		curAnim.Clear();
		curAnim.target = bgCamera.gameObject;
		curAnim.ease = EaseType.EaseInOutSinus;
		curAnim.Position(0 );
		curAnim.duration = 1f;
		curAnim.InsertKey_Position(0 , new Vector2(bgCamera.transform.localPosition.x,bgCamera.transform.localPosition.y ),EaseType.EaseLinear);
		curAnim.InsertKey_Position(1 , new Vector2(bgCameraPos3.transform.localPosition.x,bgCameraPos3.transform.localPosition.y ),EaseType.EaseLinear);// this can be linear
		curAnim.EndDefine();
		curAnim.PlayFromStart(null,delegate() {
			needToUpdateCamera =false;
			if(done!=null)done();
		});
		
	}
	
	bool animationsIsRunning{
		get{
			return needToUpdateCamera;
		}
	}
	
	

	void Update () {
		if(curAnim != null){
			// Moves only progress while this component updates, since the animation is advanced
			// here rather than on its own.
			curAnim.StepAndApply();
		}
		
		if(OptimizedModeSettings.instance.backgroundPrerenderMode){
			// Keeps the prerendered background refreshing while the camera moves. A missing
			// CameraHelper just skips the aspect preparation.
			if(animationsIsRunning || initialFrame>0){
				if(initialFrame>0)initialFrame--;
				OptimizedModeSettings.instance.SetPrerenderedBackgroundDirty();
				CameraHelper ch = bgCamera.GetComponent<CameraHelper>();
				if(ch!=null){
					ch.PrepareToFixAspect();
				}
			}
			
		}
	}
}
