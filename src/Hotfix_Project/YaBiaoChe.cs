/*
 * Escort cart vehicle. It names its scene object after its ID and reads owner DBID, owner name and
 * quality from received data. When the local character owns the cart, it stores the quality on the
 * current YaBiaoStage. Its name label combines the owner's name with tier-specific text and colour
 * chosen by quality.
 */
using UnityEngine;



class YaBiaoChe : CarrierVehicle
{
    public int mOwnerDBID;
    public string mOwnerName;
    public int mQuality;

	public override void Start()
	{
		base.Start();
        // The scene object is named by ID, so cart 12 becomes "12_BiaoChe".
        mMainObject.name = GetID().ToString() + "_BiaoChe";
	}

    public override void SetReceievedData(NiceData data)
    {
        base.SetReceievedData(data);
        mOwnerDBID = (int)data.get("OWNER_DBID");
        mOwnerName = (string)data.get("OWNER_NAME");
        mQuality = (int)data.get("QUALITY");

        // Only the local player's own cart updates the stage's quality.
        if (mOwnerDBID == Character.Self.mDBID)
        {
            YaBiaoStage stage = GameScene.Self as YaBiaoStage;
            if (stage != null)
            {
                stage.mMyBiaoCheQuality = mQuality;
            }
        }
    }

    public override void ShowTitleAndName()
    {
        // mName only gates the label; the text itself is built from mOwnerName.
        if (string.IsNullOrEmpty(mName))
        {
            return;
        }
        UITitleAndName barData = Logic.EventCenter.Self.StartEvent("UI_TitleAndName") as UITitleAndName;
        if (barData != null)
        {
            // Any previous label is finished first, so the cart never shows two.
            if (mTitleAndName != null)
            {
                mTitleAndName.Finish();
                mTitleAndName = null;
            }
            mTitleAndName = barData;
            barData.mOutLineColor = new Color(0, 0, 0);
            barData.mStrNameColor = GameCommon.GetStrColorByRGB(35, 255, 35);
            // Qualities 1 to 4 pick their own tier text; any other value uses the generic text.
            switch (mQuality)
            {
                case 1:
                    barData.mName = string.Format(GameCommon.Translate("{0}的青铜镖车"), mOwnerName);
                    break;
                case 2:
                    barData.mName = string.Format(GameCommon.Translate("{0}的白银镖车"), mOwnerName);
                    // Higher tiers use a slightly different green shade than the default set
                    // above.
                    barData.mStrNameColor = GameCommon.GetStrColorByRGB(42, 255, 35);
                    break;
                case 3:
                    barData.mName = string.Format(GameCommon.Translate("{0}的黄金镖车"), mOwnerName);
                    barData.mStrNameColor = GameCommon.GetStrColorByRGB(45, 255, 35);
                    break;
                case 4:
                    barData.mName = string.Format(GameCommon.Translate("{0}的皇室镖车"), mOwnerName);
                    barData.mStrNameColor = GameCommon.GetStrColorByRGB(45, 255, 35);
                    break;
                default:
                    barData.mName = string.Format(GameCommon.Translate("{0}的镖车"), mOwnerName);
                    break;
            }
            // No logo is shown beside the name.
            barData.mNameLogo = string.Empty;
            barData.Start(this);
        }
    }
}
