/// <summary>
/// 可以被监视状态变化的对象
/// </summary>
public interface IWatchable
{
	void UnWatchState(StateWatch watch);
}
