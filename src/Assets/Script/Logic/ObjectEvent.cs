/// <summary>
/// 属于某个对象的事件, BaseObject._StartEvent 开始时设置所属对象
/// </summary>
public class ObjectEvent : Logic.CEvent
{
    protected BaseObject mOwner;

    public void SetOwner(BaseObject owner)
    {
        mOwner = owner;
    }
}
