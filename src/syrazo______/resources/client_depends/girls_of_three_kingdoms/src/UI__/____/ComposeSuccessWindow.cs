/*
 * Window that shows the equipment a composition produced. Open reads its parameter as the
 * equipment index and uses it to set the icon, the frame, the name and the translated title.
 */
using UnityEngine;

// 碎片合成成功: 显示合成出的装备 (ItemTipsWindow 合成后打开, 参数是装备序号)
public class ComposeSuccessWindow : tWindow
{
    public override void Open(object param)
    {
        base.Open(param);
        // A parameter that is not a boxed int throws here.
        int equipIndex = (int)param;
        UICommon.SetResSprite(GetSub("equip_icon"), RESOURCE_TYPE.RESOURCE_EQUIP, equipIndex);
        UICommon.SetResFrameSprite(mGameObjUI, "frame_icon", RESOURCE_TYPE.RESOURCE_EQUIP, equipIndex);
        UICommon.SetResName(GetComponent<UILabel>("equip_name"), RESOURCE_TYPE.RESOURCE_EQUIP, equipIndex);
        SetText("title", GameCommon.Translate("合成成功"));
    }
}
