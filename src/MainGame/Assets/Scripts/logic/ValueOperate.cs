/// <summary>
/// 数值变化: 从起点变到终点, 每帧 Update 取得当前值, 返回是否已到终点
/// </summary>
public abstract class ValueOperate
{
    public abstract void Start(float from, float to, float useTime);
    public abstract void StartBySpeed(float from, float to, float speed);
    public abstract bool Update(float secondTime, out float value);
    public abstract bool IsFinish();
}
