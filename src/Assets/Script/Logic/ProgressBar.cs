/*
 * Keeps a target ratio from SetValue and, on each Update, eases the shown ratio toward it at
 * mChangeSpeed per second, writing the result to the bar's slider.
 */
using UnityEngine;

/// <summary>
/// 对象头顶的血条: 显示值逐渐追上当前值
/// </summary>
public class ProgressBar
{
    public GameObject mBarObject;
    public float mChangeSpeed = 1.0f;
    private float mRate = 1.0f;
    private float mShowRate = 1.0f;

    public void SetValue(int value, int maxValue)
    {
        // A max of zero or less shows empty; e.g. 300 of 1000 gives 0.3, and at speed 1 the bar
        // falls from 1 to 0.3 in 0.7 s.
        mRate = maxValue > 0 ? Mathf.Clamp01((float)value / maxValue) : 0;
    }

    public void Update(float secondTime)
    {
        mShowRate = Mathf.MoveTowards(mShowRate, mRate, mChangeSpeed * secondTime);
        if (mBarObject != null)
        {
            UISlider slider = mBarObject.GetComponent<UISlider>();
            if (slider != null)
            {
                slider.value = mShowRate;
            }
        }
    }

    public void SetPos(Vector3 pos)
    {
        if (mBarObject != null)
        {
            mBarObject.transform.position = pos;
        }
    }

    public void SetVisible(bool bVisible)
    {
        if (mBarObject != null)
        {
            mBarObject.SetActive(bVisible);
        }
    }

    public void Destroy()
    {
        if (mBarObject != null)
        {
            GameObject.Destroy(mBarObject);
            mBarObject = null;
        }
    }
}
