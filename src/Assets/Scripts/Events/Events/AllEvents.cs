/*
 * Holds net event handlers. One unpacks a batch of queued events from a single buffer and runs
 * each in order. The rest apply single server notices to the character, its AI or its quota data,
 * or handle request responses. The batch handler feeds each event's data through one shared static
 * buffer, so it processes a batch one data block at a time.
 */
using UnityEngine;
using Logic;
using DataTable;
using System;

class SC_MergeMsgEvent : Logic.CEvent
{
    /// <summary>
    /// Shared scratch buffer reused for every data block of every batch. Each block is read into it
    /// and then restored from position 0.
    /// </summary>
    private static DataBuffer msEvtData = new DataBuffer(1024);
    public override bool _DoEvent()
    {
        DataBuffer all = getData("MSG_LIST_DATA");
        if (all != null)
        {
            // merge logic net event 
            byte event_count = 0;
            // Layout: a byte event count, then for each event an int event id, a ushort block
            // count and that many blocks read by readData.
            all.seek(0);
            all.read(out event_count);
            for (int i = 0; i < event_count; i++)
            {
                int event_id = 0;
                all.read(out event_id);

                ushort data_count = 0;
                all.read(out data_count);

                tEvent e = EventCenter.Self.StartEvent(event_id, true);
                if (e != null)
                {
                    // The same event instance is reused for every block. Its data is cleared
                    // before each restore so fields from the previous block do not carry over.
                    for (int n = 0; n < data_count; n++)
                    {
                        if (all.readData(ref msEvtData) <= 0)
                        {
                            LOG.logError("Read buffer fail >" + GetEventName());
                            // After a failed block read the buffer cursor can no longer be
                            // trusted, so the rest of the batch is abandoned and the handler
                            // returns false.
                            return false;
                        }

                        msEvtData.seek(0);
                        e.getData().clear();
                        if (e.restore(ref msEvtData))
                        {
                            // Exceptions are caught per block, so one failing event does not stop
                            // the remaining events in the batch.
                            try
                            {
                                e.DoEvent();
                                // The logged index is i * 100 + n. For example, the fourth block
                                // of the third event logs 203.
                                LOG.log("  &&&=== SC_MergeMsgEvent " + (i * 100 + n) + " >" + event_id);
                            }
                            catch (Exception ex)
                            {
                                LOG.logError("Run event fail >" + event_id + ", Excetiton >" + ex);
                            }
                            catch
                            {
                                LOG.logError("Run event fail >" + event_id);
                            }
                        }
                        else
                        {
                            LOG.logError("Restore event fail >" + event_id);
                        }
                    }
                }
                else
                {
                    LOG.logError("No exist event >" + event_id);
                    // Blocks of an unknown event are still read and discarded, so the cursor
                    // reaches the next event's header.
                    for (int n = 0; n < data_count; n++)
                    {
                        if (all.readData(ref msEvtData) <= 0)
                        {
                            LOG.logError("Read buffer fail >" + GetEventName());
                            return false;
                        }
                    }
                }
            }
        }

        return true;
    }
}

class SC_SyncStopAI : Logic.tArrayDataNetEvent
{
    enum SyncStopAI
    {
        ID,
        NOW_AI_INDEX,
    }

    public override bool _DoEvent()
    {
        // Fields are indexed by position in this array event: 0 is the object id and 1 is the AI
        // index sent by the server.
        BaseObject obj = ObjectManager.Self.GetObject((int)this[(int)SyncStopAI.ID]);
        if (obj != null && obj.mCurrentAI != null)
        {
            ulong now_index = (ulong)this[(int)SyncStopAI.NOW_AI_INDEX];
            // The AI is stopped only if CanStopByServer accepts the server's index; otherwise the
            // notice has no effect.
            if (obj.mCurrentAI.CanStopByServer(now_index))
            {
                obj.StopAI();
            }
        }
        return true;
    }
}

class CS_RequestSaoDang : NetRequest
{
    public override bool _DoEvent()
    {
        return true;
    }

    public override void _OnResp(tEvent respEvent)
    {
        int result = (int)respEvent["RESULT"];
        // On success the physical power value and its refresh time are replaced by the server's.
        // base._OnResp runs whether or not the request succeeded.
        if (result == (int)ERROR_CODE.ERROR_NONE)
        {
            int power = (int)respEvent["POWER"];
            long frushTime = (long)respEvent["POWER_FRSUH_TIME"];
            CharacterGameData.Self.mPhysicalPower.FrushByServer(power, frushTime);
        }

        base._OnResp(respEvent);
    }
}

class SC_ChangeAttackSkill : Logic.CEvent
{
    public override bool _DoEvent()
    {
        int skill_id = (int)this["SKILL_ID"];
        int jumpSkillid = (int)this["JUMP_SKILL_ID"];
        if(Character.Self != null)
        {
            // The normal and jump attack skill ids are replaced together. The notice is dropped
            // when no character exists.
            Character.Self.mAttackSkill = skill_id;
            Character.Self.mJumpAttackSkill = jumpSkillid;
        }

        return true;
    }
}

class SC_TeamCooperateComplete : Logic.CEvent
{
    public override bool _DoEvent()
    {
        return true;
    }
}

class CS_RequestBuySaoDangJuan : NetRequest
{
    public override bool _DoEvent()
    {
        return true;
    }
}

class SC_SyncPeriodQuota : Logic.CEvent
{
    public override bool _DoEvent()
    {
        // sync period quota by server event 
        CharacterGameData.Self.mPeriodQuotas.SyncQuotaByServer(this);
        return base._DoEvent();
    }
}
