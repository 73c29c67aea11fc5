/*
 * Keeps the character's per-period quota records from the server, keyed by quota id, and reads
 * configured limits and reset methods from the quota config table. InitQuotasByServerData fills
 * the map, and SyncQuotaByServer updates the stored QUOTA_VALUE and EXTRA_CTX in place. Every sync
 * raises a CHAR_QUOTA_CHANGED game-logic event carrying the quota id. Getters return 0 when a
 * quota is unknown.
 */
using System;
using System.Collections.Generic;
using Logic;
using DataTable;
using UnityEngine;
using ClientLocalMessages;

/// <summary>
/// 角色的周期性的限制模块,每日限制或者每星期限制
/// </summary>
public class RolePeriodQuotas
{
    // 限制的记录集
    private Dictionary<PERIOD_QUOTA, DataRecord> mQuotas = new Dictionary<PERIOD_QUOTA, DataRecord>();

    public RolePeriodQuotas()
    {
    }

    public Dictionary<PERIOD_QUOTA, DataRecord> Quotas
    {
        get
        {
            return mQuotas;
        }
    }

    // 通过服务端数据初始化角色的周期限制数据，比如每日的个数限制
    public void InitQuotasByServerData(NiceTable quotas)
    {
        // Only the first record per quota id is kept; duplicates within a table or from later
        // calls do not replace existing entries.
        foreach (DataRecord record in quotas.GetAllRecord().Values)
        {
            Int32 quotaId = (Int32)record["QUOTA_ID"];

            if (!mQuotas.ContainsKey((PERIOD_QUOTA)quotaId))
            {
                mQuotas.Add((PERIOD_QUOTA)quotaId, record);
            }
        }
    }

    // 获取某个限制数据
    public int GetQuota(PERIOD_QUOTA quotaId)
    {
        if (!Quotas.ContainsKey(quotaId))
        {
            return 0;
        }
        DataRecord record = Quotas[quotaId];
        return (Int32)record.get("QUOTA_VALUE");
    }

    // 获取某个限制数据的额外扩充数据
    public int GetQuotaExtraCount(PERIOD_QUOTA quotaId)
    {
        if (!Quotas.ContainsKey(quotaId))
        {
            return 0;
        }
        DataRecord record = Quotas[quotaId];
        return (Int32)record.get("EXTRA_CTX");
    }

    // 获取某个限制的配置次数
    public int GetQuotaTotalCount(PERIOD_QUOTA quotaId)
    {
        // Reads the static config table rather than the server record, so this gives the
        // configured limit, not the current value.
        DataRecord record = DataCenter.mPeriodQuotasConfig.GetRecord((int)quotaId);
        if (record != null)
        {
            return (Int32)record["QUOTA_VALUE"];
        }

        return 0;
    }

    // 通过服务器返回值同步角色的当前周期的限制数据
    public void SyncQuotaByServer(tEvent sync)
    {
        Int32 quotaId = (Int32)sync.get("QUOTA_ID");

        // Unknown quota ids are not added here, but the change event below still fires.
        if (mQuotas.ContainsKey((PERIOD_QUOTA)quotaId))
        {
            Int32 quotaValue = (Int32)sync.get("QUOTA");
            Int32 quotaExtraCtx = (Int32)sync.get("QUOTA_EXTRA");

            mQuotas[(PERIOD_QUOTA)quotaId].set("QUOTA_VALUE", quotaValue);
            mQuotas[(PERIOD_QUOTA)quotaId].set("EXTRA_CTX", quotaExtraCtx);
        }

        // The quota id travels as the event magic number, so listeners and IsEventExists can tell
        // quotas apart.
        GameLogicEventMessage.NotifyEvent(LocalEventType.CHAR_QUOTA_CHANGED, (long)quotaId, null);

    }

    // 获取某个限制的有效期方式
    public int GetQuotaPeriod(PERIOD_QUOTA quotaId)
    {
        DataRecord record = DataCenter.mPeriodQuotasConfig.GetRecord((Int32)quotaId);
        if (record != null)
        {
            return (Int32)record["RESET_METHOD"];
        }

        return 0;
    }
}
