/*
 * Holds one resource's database id, index, type and amount.
 */
using DataTable;
using Logic;
using UnityEngine;

public class ResourceData
{
    public int mDBID;
    public int mIndex;
    public RESOURCE_TYPE meType;
    public int mNum;
}
