/*
 * Relays 2D trigger enter and exit events from objects on the CommonParam.StageProp layer to the
 * owning ActiveObject. On click, it runs mCallBack only when both mOwner and the callback are set.
 */
using UnityEngine;

public class ActiveColliderEvent : MonoBehaviour
{
	public ActiveObject mOwner = null;

    public System.Action mCallBack = null;

	void Start()
	{
	}

	void OnTriggerEnter2D(Collider2D other)
	{
        if (other.gameObject.layer == CommonParam.StageProp)
            mOwner.OnTriggerProp(other.gameObject);
	}

	void OnTriggerExit2D(Collider2D other)
	{
        if (other.gameObject.layer == CommonParam.StageProp)
            mOwner.OnTriggerExitProp(other.gameObject);
    }

    void OnClick()
	{
        if (mOwner == null)
		{
			return;
		}

        if(mCallBack == null)
        {
            return;
        }

        mCallBack();
    }

    void OnTriggerStay2D(Collider2D other)
    {
}
}
