/*
 * A resource drop whose quality comes from UICommon, using its type, index and count.
 */
using System.Runtime.CompilerServices;

public class ResourceDropObject : ItemDropObject
{
    public override QUALITY_TYPE GetQualityType()
    {
        int resourceQuality = UICommon.GetResourceQuality((int)this.mType, this.mConfigIndex, this.mCount);
        return (QUALITY_TYPE)resourceQuality;
    }
}
