/*
 * Base window that fills a scroll list with up to 10 description labels from global config text. A
 * subclass supplies a format string through GetConfigField. Refresh formats it with the 1-based
 * indices 1 to 10 and reads each VALUE entry. The first entry uses the des label, and the rest use
 * des_2 to des_10, cloned from des when missing. The filled labels are stacked downward.
 */
using UnityEngine;

public class RuleWindow : tWindow
{
    public override void OnOpen()
    {
        PlayTweenAlphaAnim("black_background");
        PlayTweenScaleAnim(mWinPrefabName);
        Refresh(null);
    }

    public override bool Refresh(object param)
    {
        // The build is skipped whenever a des_1 child exists; then only the scroll position is
        // reset.
        bool bFlag = GetSub("des_1") != null;
        if (!bFlag) {
            string fileName = GetConfigField();
            if (string.IsNullOrEmpty(fileName)) {
                LOG.logError("字段为空>>> " + mWinName);
                // With the base GetConfigField, Refresh always stops here and returns false.
                return false;
            }

            GameObject originObj = GetSub("des");
            
            string text = string.Empty;

            UILabel label = null;
            float fOriginY = 0f;
            int intInterval = 15;

            for (int i = 0; i < 10; ++i) {
                text = (string)DataCenter.mGlobalConfig.GetData(string.Format(fileName, i + 1), "VALUE");
                
                if (i == 0) {
                    label  = originObj.GetComponent<UILabel>();
                } else {
                    label = GetComponent<UILabel>(string.Format("des_{0}", i + 1));
                }

                // Empty text hides an existing label, and no clone is made for it. The gap it
                // leaves takes no space, because fOriginY grows only for shown labels.
                if (!string.IsNullOrEmpty(text)) {
                    if (label == null) {
                        label = (GameObject.Instantiate(originObj) as GameObject).GetComponent<UILabel>();
                        label.transform.parent = originObj.transform.parent;
                        label.transform.localScale = Vector3.one;
                        label.name = string.Format("des_{0}", i + 1);
                    }

                    label.text = text;
                    // For example, if the first label is 40 high, it sits at y 0 and the next at y
                    // -55, since 40 + 15 = 55.
                    label.transform.localPosition = new Vector3(0, -fOriginY, 0);
                    fOriginY += (label.height + intInterval);
                } else {
                    if (label != null) {
                        label.gameObject.SetActiveBetter(false);
                    }
                }
            }

        }
        
        UIScrollView view = GetComponent<UIScrollView>("scroll_view");
        if (view != null) {
            view.ResetPosition();
        }
        
        return true;
    }

    public virtual string GetConfigField()
    {
        return string.Empty;
    }

}
