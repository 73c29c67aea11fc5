/*
 * Holds deferred actions and runs at most one per frame from Update, skipping null entries.
 */
using UnityEngine;


public class UIDespatcher : MonoBehaviour {
	private Utility.Container.CircleList<System.Action> mDPCs = new Utility.Container.CircleList<System.Action>(5);
	public UIDespatcher()
	{
		mDPCs.IsAutoAdaptive = true;
	}
	public void DefferCall(System.Action dpc)
	{
		mDPCs.Enqueue(dpc);
	}
	
	void Update () {
		if (mDPCs.Count <= 0)
			return;
		System.Action dpc = null;
		mDPCs.Dequeue(out dpc);
		if(dpc != null)
            dpc();
	}
}
