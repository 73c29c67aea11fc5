// Stands in for NGUI's UICenterOnClick: a click on the object centers it in the scroll view of its UICenterOnChild.
using UnityEngine;

public class UICenterOnClick : MonoBehaviour
{
    void OnClick()
    {
        UICenterOnChild center = NGUITools.FindInParents<UICenterOnChild>(gameObject);
        if (center != null && center.enabled)
            center.CenterOn(transform);
    }
}
