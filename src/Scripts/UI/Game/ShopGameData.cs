/*
 * Holds plain shop data. A BigStore holds SmallStores, and each SmallStore holds its GoodsData
 * entries and the Currency entries it uses. GoodsData describes one item for sale, and Currency
 * pairs a resource type and index with lookup helpers. The lists are created in the constructors,
 * so they are non-null after construction.
 */
using System.Collections.Generic;
using DataTable;

// Goods data
public class GoodsData
{
    public int mID                = 0;
    public int mShopID            = 0;
    public int mChildShopID       = 0;
    public int mItemType          = 0;
    public int mItemID            = 0;
    public int mGroup             = 0;
    public int mProbability       = 0;
    public int mCurrencyItemIndex = 0;
    public int mPrice             = 0;
    public int mNumItem           = 0;
    public int mShareType         = 0;
    public int mRefreshTime       = 0;
    public int mMaxBuySingle      = 0;
    public int mVipLimit          = 0;
    /// <summary>
    /// ShopBuyWindow.SetCost reads this in tenths, so 8 charges 80% of mPrice. A value of 0 or less
    /// charges full price.
    /// </summary>
    public int mDiscount          = 0;         // 折扣10~1
    
    /// <summary>
    /// When true, mLastCount is the remaining purchasable amount and caps the quantity. When false,
    /// a positive mMaxBuySingle caps each purchase instead.
    /// </summary>
    public bool mHaveBuyCountLimit = false;
    public int mLastCount          = 0;

    public string mShopName        = string.Empty;
    public string mChildShopName   = string.Empty;
    public string mSmallStoreTexture = string.Empty;

    public RESOURCE_TYPE mCurrencyType = RESOURCE_TYPE.RESOURCE_GOLD;
    public string mDuration = string.Empty;
    //-----------------------------------------------------
    public GoodsData() { }
}

public class BigStore
{
    public int mID = 0;
    public string mName = string.Empty;
    public List<SmallStore> mSmallStoreList;

    public BigStore(int id, string name)
    {
        mID = id;
        mName = name;
        mSmallStoreList = new List<SmallStore>();
    }
}

public class SmallStore
{
    public int mID = 0;
    public string mName = string.Empty;
    public string mTexture = string.Empty;
    public string mDescribe = string.Empty;
    public float mRefreshTime = 0;
    public bool mIsOpen = true;
    public bool mIsCanManualRefresh = true;

    public List<GoodsData> mGoodsList;
    public List<Currency> mCurrencyList;

    public int mLevel;

    public SmallStore(int id, string name, string texture, string describe, float refreshTime)
    {
        mID = id;
        mName = name;
        mTexture = texture;
        mDescribe = describe;
        mRefreshTime = refreshTime;

        mGoodsList = new List<GoodsData>();
        mCurrencyList = new List<Currency>();

        // The field initializer says true, but the constructor overrides it. Every constructed
        // store therefore starts closed at level 0 until these are set.
        mIsOpen = false;
        mLevel = 0;
    }
}

public class Currency
{
    public RESOURCE_TYPE mCurrencyType = RESOURCE_TYPE.RESOURCE_GOLD;
    public int mCurrencyIndex = 0;
    //-------------------------------------------------------------------
    public Currency(RESOURCE_TYPE currencyType, int currencyIndex)
    {
        mCurrencyType = currencyType;
        mCurrencyIndex = currencyIndex;
    }

    public void GetCurrencyAtlasAndSprite(out string atlasName,
                                 out string spriteName)
    {
        UICommon.GetResourceAtlasAndSprite(mCurrencyType, mCurrencyIndex, out atlasName, out spriteName);
    }

    public int GetCurrencyLastCount()
    {
        int lastCount = UICommon.GetResourceLastCount(mCurrencyType, mCurrencyIndex);
        // A negative count is logged but still returned unchanged to the caller.
        if (lastCount < 0) LOG.logError("error : currency last num less than 0");
        return lastCount;
    }
}
