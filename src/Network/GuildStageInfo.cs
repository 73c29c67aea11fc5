using System.Collections.Generic;

/// <summary>
/// 行会关卡战的进度: 行会总进度, 今天参与的次数, 每个关卡的通关情况
/// </summary>
public class GuildStageInfo
{
	public int mNowProgress;
	public int mTodayParticipate;
	/// <summary>
	/// This is not created here, so it stays null until it is assigned.
	/// </summary>
	public Dictionary<int, GuildStageInfoItem> mStageInfoItems;
}
