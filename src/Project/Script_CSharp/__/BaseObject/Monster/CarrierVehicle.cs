/*
 * A carrier monster that parents passenger objects to its own transform, stacks them at a load
 * height and sorts them behind or in front of its "dragon" mesh. It tilts itself and them along
 * the walked ground's slope. Visibility and look direction are forwarded to every passenger. A
 * coroutine releases passengers one per fixed-update step, restoring each one's saved parent and
 * sorting order before making it jump. AddPassenger must run before the vehicle is scaled, moved
 * or turned, so that the passenger follows it.
 */
using UnityEngine;
using System.Collections;
using Logic;
using System.Collections.Generic;

/// <summary>
/// 运载载具
/// </summary>
class CarrierVehicle : GameMonster {
	MeshRenderer mRender;
	bool mIsHidePassanger = false;
	//乘客
	List<ActiveObject> mAllPassengers = new List<ActiveObject>();
	bool mIsJumpToNextUnderGround = false;
	private List<ActiveObject> mEmptyObjList = new  List<ActiveObject>();

	public Vector3 UnloadPos { get; set; }
	public int UnloadRange { get; set; }

	public override bool Init(int configIndex, int level) {
		bool ret = base.Init (configIndex, level);
		if (!ret) {
			return ret;
		}

		// A positive HIDE_LAYER leaves the hide flag false, so passengers sort in front; zero or a
		// negative value sets it, so they sort behind.
		mIsHidePassanger = (int)mConfigRecord ["HIDE_LAYER"] > 0 ? false : true;
		return ret;
	}

	public override void UpdateAttributeData(tNiceData data)
	{
		base.UpdateAttributeData(data);

		if(mAttributeData.NiceDataHaveValue(data, "IS_UNDER_NEXT"))
		{
			mIsJumpToNextUnderGround = (bool)data.get("IS_UNDER_NEXT");
		}
	}
	
	void LayoutPassenger(ActiveObject obj) {
		Vector3 pos = GetPosition ();
		
		float UP_Y = (float)mConfigRecord ["LOAD_HEIGHT"];
		if(mRender == null){
			mRender = GameCommon.FindComponent<MeshRenderer>(mMainObject,"dragon");
		}
		if (mRender != null) {
			Vector3 fSize = mRender.bounds.size;
			// With LOAD_HEIGHT of zero the height comes from the vehicle mesh bounds, e.g. a mesh
			// 120 units tall gives 90.
			if (UP_Y == 0) {
				UP_Y = fSize.y-30;
			}
			//layer
			MeshRenderer mr = GameCommon.FindComponent<MeshRenderer>(obj.mMainObject,"dragon");
			if(mr != null){
				// The previous sorting order is saved so that unloading can put it back.
				obj.mLastOldRenderOrder = mr.sortingOrder;
				if(mIsHidePassanger){
					mr.sortingOrder = mRender.sortingOrder - 1;
				}else{
					mr.sortingOrder = mRender.sortingOrder + 1;
				}
			}
		}

		pos.y += UP_Y; 
		// The passenger's own current x is kept as an offset on top of the vehicle's x.
		pos.x += obj.GetPosition().x;
		
		obj.SetPosition(pos);
	}
	
	public void AddPassenger(ActiveObject obj) {
		// The vehicle's tilt is cleared first, so the passenger's identity local rotation starts
		// from an upright parent.
		mMainObject.transform.localEulerAngles = Vector3.zero;
		
		// The earlier parent is stored so that unloading can reparent the passenger to it.
		obj.mLastOldParent = obj.mMainObject.transform.parent;
		obj.mMainObject.transform.parent = mMainObject.transform;
		obj.mMainObject.transform.localPosition = Vector3.zero;
		obj.mMainObject.transform.localRotation = Quaternion.identity;
		
		mAllPassengers.Add(obj);
		
		string anim = (string)obj.mConfigRecord["PASSANGER_IDLE"];
		if (anim != string.Empty) {
			obj.PlayAnim(anim, true);
		}
		
		LayoutPassenger(obj);
	}

	public override void Start ()
	{
		base.Start ();
	}
	
	public override void SetVisible(bool bV)
	{
		if (mAllPassengers != null) {
			foreach (ActiveObject obj in mAllPassengers) {
				obj.SetVisible(bV);
			}
		}
		base.SetVisible (bV);
	}
	
	public override void OnDead()
	{
		base.OnDead ();

		if (mAllPassengers == null) {
			return;
		}
		
		foreach (ActiveObject obj in mAllPassengers) {
			if (obj.IsDead()) {
				continue;
			}
		}
	}

	public override void OnMoveEnd()
	{
		base.OnMoveEnd ();
		PlayAnim ("stop");
	}

	void _DettachPassengers()
	{
		foreach (ActiveObject obj in mAllPassengers) {
			obj.mMainObject.transform.parent = null;
		}
	}
	
	void _AttachPassengers()
	{
		foreach (ActiveObject obj in mAllPassengers) {
			obj.mMainObject.transform.parent = mMainObject.transform;
		}
	}
	
	public override void _SetScale(Vector3 s)
	{
		// Passengers are detached while scaling, so the vehicle's new scale is not passed on to
		// them as children, then they are reattached.
		_DettachPassengers();
		base._SetScale(s);
		_AttachPassengers();
	}

	public override void SetPositionByServer(Vector3 pos)
	{
		if (IsDead()) {
			return;
		}
		
		base.SetPositionByServer (pos);
	}
	
	void AdjustAngle() {
		float nAngle = 0;
		if (mWalkGround != null) {
			float rakeRatio = mWalkGround.mRakeRatio;
			// Converts the slope ratio to degrees, e.g. a ratio of 1 gives 45. Facing left turns
			// 180 about y and negates the z tilt.
			nAngle = Mathf.Atan(rakeRatio) / Mathf.PI * 180;
			if (mbRight) 
				mMainObject.transform.localEulerAngles = new Vector3( 0, 0, nAngle);
			else
				mMainObject.transform.localEulerAngles = new Vector3( 0, 180, -nAngle);
		}
	}

	public override void SetPosition(Vector3 pos)
	{
		if (IsDead()) {
			return;
		}

		base.SetPosition(pos);
		
		AdjustAngle();
	}
	
	public override void SetLookDirection(Vector3 lookPos, bool AlwaySet = false) 
	{
		base.SetLookDirection (lookPos);
		foreach (ActiveObject obj in mAllPassengers) {
			obj.SetLookDirection (lookPos);
		}
		AdjustAngle ();
	}

	public void StartUnloadPassengers(Vector3 min, Vector3 max, float unloadSpeed)
	{
		MainStart.Instance.StartCoroutine (_UnloadPassengers(min, max, unloadSpeed));
	}

	IEnumerator _UnloadPassengers(Vector3 min, Vector3 max, float unloadSpeed) 
	{	
		if (unloadSpeed < 0.001f) {
			unloadSpeed = 0.1f;		
		}
		
		WaitForFixedUpdate wait = new WaitForFixedUpdate();
		// put passenger to fight scene
		var tmp = mAllPassengers;
		mAllPassengers = new List<ActiveObject>();

		foreach (ActiveObject actObj in tmp) {			
			if (actObj.IsDead()) {
				continue;
			}
			
			actObj.mMainObject.transform.parent = actObj.mLastOldParent;
			
			MeshRenderer mr = GameCommon.FindComponent<MeshRenderer>(actObj.mMainObject,"dragon");
			// The saved order is restored only when it is positive, so a zero or negative saved
			// order leaves the current one.
			if(mr != null && actObj.mLastOldRenderOrder > 0){
				mr.sortingOrder = actObj.mLastOldRenderOrder;
			}

			actObj.mMainObject.transform.localEulerAngles = Vector3.zero;
			// Once the old parent is back, the world position is pushed through SetPosition to
			// update the object's own position.
			actObj.SetPosition(actObj.mMainObject.transform.position);

			LinePath underGroundPath = null;
			if(mIsJumpToNextUnderGround){
				Vector2 pos;
				pos.x = actObj.GetPosition().x;
				pos.y = actObj.GetPosition().y;
				// The out argument overwrites pos with the point found near the next underground.
				underGroundPath = 	GameScene.Self.FindNearNextUnderGround(pos,out pos);
			}

			actObj.JumpEx(underGroundPath);
			actObj.SetVisible(true);
			
			// Waits one fixed update between passengers, so they leave in sequence.
			yield return wait;
		}
	}
}
