/*
 * Free-roaming 2D scene used for the arena lobby. Movement ignores walk paths and ground height.
 * Objects get a town move component and step straight along their direction, and each new position
 * is checked against a block grid loaded from the map file. ModifyPosition slides along blocks by
 * trying the full move, then keeping the old y, then keeping the old x. Jumping is the only action
 * state refused.
 */
using UnityEngine;

public class ArenaTownScene : GameScene
{
    int mLogicThreadID = 0;
    private BlockData mBlockData = new BlockData();
    public override bool ApplyClickEvent()
    {
        return true;
    }

    public override bool AllowUpDown()
    {
        return true;
    }

    public override bool AllowState(ActionState state)
    {
        if (state == ActionState.eJump)
            return false;
        return true;
    }

    public override void ActiveEnterScene(ActiveObject obj)
    {
        // Only path-based movement is replaced with the town component. Dropping the walk ground
        // frees the object from any path.
        if (obj.mMoveComponent is PathMoveComponent)
            obj.mMoveComponent = new Move2DComponent_Town();
        obj.mWalkGround = null;
    }

    public override bool ModifyGroundHeight(Vector3 pos, Collider2D currentColl, out Vector3 resultPos, out Collider2D resultColl)
    {
        resultPos = pos;
        resultColl = null;
        // Returning false with the position unchanged leaves heights untouched.
        return false;
    }


    public override LinePath GetTargetPosByLength(LinePath line, Vector2 nowPos, Vector2 dir, float len, out Vector2 targetPos)
    {
        // Example: dir (3,4) and len -10 give a step of (6,8). The sign of len is dropped, so dir
        // alone sets the way.
        dir.Normalize();
        targetPos = nowPos + dir * Mathf.Abs(len);
        return null;
    }

    public override void InitUI()
    {
        UI.CloseAllWindow();
        UI.CloseWindow("GoDirWindow", true);
        UI.OpenWindow("RoleInfoCommonWindow");
        UI.OpenWindow("ArenaMainWindow");
        UI.OpenWindow("TownYaoganWindow");
        string clientScript = (string)mConfig["CLIENT_SCRIPT"];
        if (clientScript != string.Empty)
        {
            Logic.tEvent evt = Logic.EventCenter.Start(clientScript);
            if (evt != null)
                evt.DoEvent();
        }
    }

    public override void InitWalkPath()
    {
        string mapPath = "MapPath/" + (string)mConfig["MAP_PATH"];
        // The packed resource is tried first, with GameCommon.LoadData as the fallback.
        DataBuffer data = Core.ResourceManager.LoadResourceFromPack(mapPath + ".bytes");
        if (data == null)
            data = GameCommon.LoadData(mapPath, LOAD_MODE.BYTES_TRY_RES);
        else
            LOG.log("==== Load town path succeed from data pack >" + mapPath);

        if (data != null)
        {
            // Rewinds to the start before parsing. If parsing fails, both error messages are
            // logged.
            data.seek(0);
            if (!mBlockData.Load(ref data))
                LOG.logError("Load block data fail >" + mapPath);
            else
                return;
        }

        LOG.logError("Fail open map data file >" + mapPath);
    }

    public override bool ModifyPosition(ActiveObject obj, Vector3 pos)
    {
        // The offsets shift world coordinates so that x=-3000, y=-500 lands on cell (0,0). Each
        // cell is GroundGirdSize units wide.
        int mapOffsetX = 3000;
        int mapOffsetY = 500;
        int pix = ((int)pos.x + mapOffsetX) / CommonParam.GroundGirdSize;
        int piy = ((int)pos.y + mapOffsetY) / CommonParam.GroundGirdSize;
        if (!mBlockData.IsBlock(pix, piy))
        {
            obj.SetPosition(pos);
            obj.OnPositionChanged();
        }
        else
        {
            // The length of the whole attempted step, signed by its y direction, is kept for the
            // vertical-only attempt below.
            Vector3 offsetPos = pos - obj.GetPosition();
            float len = offsetPos.magnitude;
            if (offsetPos.y < 0)
                len = -len;
            // The second try keeps the new x and the old y, a horizontal slide.
            pos.y = obj.GetPosition().y;
            piy = ((int)pos.y + mapOffsetY) / CommonParam.GroundGirdSize;
            if (!mBlockData.IsBlock(pix, piy))
            {
                obj.SetPosition(pos);
                obj.OnPositionChanged();
            }
            else
            {
                // The third try keeps the old x and moves y by the full signed step length, so a
                // blocked step of (3,4) becomes (0,5). If this is blocked too, the object does not
                // move.
                pos.x = obj.GetPosition().x;
                pos.y = obj.GetPosition().y + len;
                pix = ((int)pos.x + mapOffsetX) / CommonParam.GroundGirdSize;
                piy = ((int)pos.y + mapOffsetY) / CommonParam.GroundGirdSize;
                if (!mBlockData.IsBlock(pix, piy))
                {
                    obj.SetPosition(pos);
                    obj.OnPositionChanged();
                }
            }
        }
        // Always reports the move as handled, whether or not the object moved.
        return true;
    }

    public BlockData GetBlockData()
    {
        return mBlockData;
    }
};
