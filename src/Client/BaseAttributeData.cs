/*
 * Stores an object's attributes in a DataRecord shaped by the server's attribute table, and copies
 * frequently used values into fields. UpdateAttributeData writes only the columns whose names
 * appear in the incoming data and keeps the rest, then refreshes max HP, move speed, attack speed
 * and jump height from the record. HP and fight power come straight from their data keys and
 * change only when those keys are sent.
 */
using DataTable;

/// <summary>
/// 活动对象的属性. 服务器按登录时下发的属性表结构(CharacterGameData.msAttrsTable)传属性,
/// 表的第 i 列就是 CHAR_ATTR_INDEX 的第 i 项
/// </summary>
public class BaseAttributeData
{
    public DataRecord mBaseAttr;
    public int mHp;
    public int mMaxHp;
    public int mMoveSpeed;
    public int mAttSpeed = 100;
    public float mJumpHeight;
    public int mFightPower;

    protected ActiveObject mOwner;

    public BaseAttributeData()
    {
        // The record exists only if the table is already known; otherwise UpdateAttributeData
        // creates it.
        if (CharacterGameData.msAttrsTable != null)
        {
            mBaseAttr = new DataRecord(CharacterGameData.msAttrsTable);
        }
    }

    public void SetOwer(ActiveObject owner)
    {
        mOwner = owner;
    }

    public bool NiceDataHaveValue(tNiceData data, string key)
    {
        return data != null && data.Contains(key);
    }

    public void UpdateAttributeData(tNiceData data)
    {
        NiceTable attrTable = CharacterGameData.msAttrsTable;
        // Without data or a table, nothing changes.
        if (data == null || attrTable == null)
        {
            return;
        }

        if (mBaseAttr == null)
        {
            mBaseAttr = new DataRecord(attrTable);
        }
        // Columns are matched by name, and column i is CHAR_ATTR_INDEX i, which is what the casts
        // below rely on.
        for (int col = 0; col < attrTable.GetField().Count(); col++)
        {
            string name = attrTable.GetField().GetField(col).mName;
            if (NiceDataHaveValue(data, name))
            {
                mBaseAttr.set(col, data.getObject(name));
            }
        }

        mMaxHp = (int)mBaseAttr[(int)CHAR_ATTR_INDEX.ATTR_MAX_HP];
        mMoveSpeed = (int)mBaseAttr[(int)CHAR_ATTR_INDEX.ATTR_MOVE_SPEED];
        mAttSpeed = (int)mBaseAttr[(int)CHAR_ATTR_INDEX.ATTR_ATT_SPEED];
        mJumpHeight = (float)mBaseAttr[(int)CHAR_ATTR_INDEX.ATTR_JUMP];
        if (NiceDataHaveValue(data, "HP"))
        {
            mHp = (int)data["HP"];
        }
        if (NiceDataHaveValue(data, "FIGHT_POWER"))
        {
            mFightPower = (int)data["FIGHT_POWER"];
        }
    }
}
