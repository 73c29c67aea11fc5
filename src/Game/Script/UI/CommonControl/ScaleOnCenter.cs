/*
 * Each frame shrinks the object as it moves sideways from world x 0. At distance 0 the scale is
 * 1.5, and at distance 1 it is 1/(1+1)*1.5 = 0.75.
 */
using UnityEngine;

public class ScaleOnCenter : MonoBehaviour
{
    private Vector3 mOrginPos = Vector3.zero;
    private Vector3 mGenerateScale = Vector3.one * 1.5f;
    private float mDistance;
    private float mStep = 1f;
    private float mCoefficient; 

    void Update()
    {
        mDistance = transform.position.x - mOrginPos.x;
        mCoefficient = mStep / (Mathf.Abs(mDistance) + mStep);
        transform.localScale = mCoefficient * mGenerateScale; 
    }
}
