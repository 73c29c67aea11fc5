/*
 * Bundles a bool callback with profession, texts, tween type and head index; by default mAction
 * and mTexts are null.
 */
using System;

internal struct AutoTweenMessage
{
	public Action<bool> mAction;

	public CHAR_PROFESSION mProfession;

	public string[] mTexts;

	public eAutoTweenType mType;

	public int mFashionHeadIndex;
}
