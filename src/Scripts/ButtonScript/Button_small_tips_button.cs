/*
 * Opens a tips window for the resource given by the TYPE and INDEX event values: pets get
 * PetTipsWindow with a PetData built from the index, other types get the small tips window.
 * RESOURCE_NONE returns false and opens nothing.
 */
using UnityEngine;
using Logic;

//查看tips界面按钮事件
class Button_small_tips_button : Logic.CEvent
{

    public Button_small_tips_button()
    {
    }

    public override bool _DoEvent()
    {
       
        int iType = (int)get("TYPE");
        if (iType == (int)RESOURCE_TYPE.RESOURCE_NONE)
        {
            return false;
        }
        int iIndex = (int)get("INDEX");

        if (iType == (int)RESOURCE_TYPE.RESOURCE_PET)
        {//宠物tips
            PetData pData = new PetData(iIndex);
            UI.OpenWindow("PetTipsWindow", pData);
        }
        else
            UI.OpenSamllTipsWindow(iType, iIndex);

        return true;
    }

  


}
