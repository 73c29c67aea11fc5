/*
 * Keeps a fixed pool of 50 movers that chase a point beside a target object and die on arrival.
 * InitPool creates them with hp 0, and AllocEmptyMoveObject hands out the first free one revived
 * to hp 1; the caller then sets the target. Update steers the mover with CurveWave each frame. Die
 * is reached on arrival or when either object is dead; it finishes any attached effect and returns
 * the object to its pool slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EmptyMoveObject : BaseObject
{
    public static List<EmptyMoveObject> mPool;

    public BaseEffect mEffect;

    private float mDistance1;

    private float mDistance2;

    private BaseObject mTargetObj;

    private CurveWave mCurveWave = new CurveWave();

    private float mOffsetY = 60f;

    private float mOffsetX = 10f;

    public float mSpeedUp = 150f;

    public float mSpeed = 80f;

    public float mAccelerate = 1f;

    private static int msId = 401;

    public static void InitPool()
    {
        if (EmptyMoveObject.mPool == null)
        {
            EmptyMoveObject.mPool = new List<EmptyMoveObject>();
        }
        EmptyMoveObject.mPool.Clear();
        for (int i = 0; i < 50; i++)
        {
            EmptyMoveObject.mPool.Add(null);
        }
        for (int i = 0; i < 50; i++)
        {
            // Ids run from -401 (slot 0) to -450 (slot 49); FreeEmptyMoveObject relies on this to
            // find each object's slot.
            EmptyMoveObject.mPool[i] = (ObjectManager.Self.CreateObject(OBJECT_TYPE.eEmptyMove, -401 - i) as EmptyMoveObject);
            EmptyMoveObject.mPool[i].SetMaxHp(1);
            EmptyMoveObject.mPool[i].SetHp(0);
        }
    }

    public static EmptyMoveObject AllocEmptyMoveObject()
    {
        if (EmptyMoveObject.mPool == null)
        {
            return null;
        }
        EmptyMoveObject emptyMoveObject = null;
        // Takes the first non-null slot and empties it. Returns null when the pool was never
        // initialised or every slot is handed out.
        for (int i = 0; i < EmptyMoveObject.mPool.Count; i++)
        {
            emptyMoveObject = EmptyMoveObject.mPool[i];
            if (emptyMoveObject != null)
            {
                EmptyMoveObject.mPool[i] = null;
                break;
            }
        }
        if (emptyMoveObject != null)
        {
            emptyMoveObject.mDied = false;
            emptyMoveObject.SetMaxHp(1);
            emptyMoveObject.SetHp(1);
        }
        return emptyMoveObject;
    }

    public static void FreeEmptyMoveObject(EmptyMoveObject obj)
    {
        if (EmptyMoveObject.mPool == null)
        {
            return;
        }
        int objId = obj.GetID();
        // Example: id -403 gives -(-403 + 401) = 2. Ids outside -401..-450 fall outside the list,
        // so the object is not pooled. Freeing twice just writes the same object back.
        int poolIndex = -(objId + 401);
        if (poolIndex >= 0 && poolIndex < EmptyMoveObject.mPool.Count)
        {
            EmptyMoveObject.mPool[poolIndex] = obj;
        }
    }

    public void SetTarget(BaseObject obj, float offsetY = 60f, float offsetX = 10f)
    {
        this.mTargetObj = obj;
        this.mOffsetY = offsetY;
        this.mOffsetX = offsetX;
    }

    public override bool Init(int configIndex, int level)
    {
        return true;
    }

    public override void Start()
    {
        this.StartAINode("Node_DefaultAINode");
        this.mDistance1 = DropValuePool.Self.mDistance1;
        this.mDistance2 = DropValuePool.Self.mDistance2;
        this.mCurveWave.Start(this.mSpeedUp, this.mSpeed, this.mAccelerate);
    }

    public override void Update(float onceTime)
    {
        if (this.mTargetObj == null || this.IsDead())
        {
            this.Die();
            return;
        }
        if (this.mTargetObj.IsDead())
        {
            this.Die();
            return;
        }
        // The aim point is mOffsetY above the target and mOffsetX ahead of it in the direction it
        // faces along x.
        Vector3 position = this.mTargetObj.GetPosition();
        position.y += this.mOffsetY;
        bool facingRight = this.mTargetObj.GetDirection().x > 0f;
        if (facingRight)
        {
            position.x += this.mOffsetX;
        }
        else
        {
            position.x -= this.mOffsetX;
        }
        Vector3 toTarget = position - this.GetPosition();
        Vector3 nextPosition;
        this.mCurveWave.Update(onceTime, this.GetPosition(), toTarget, out nextPosition);
        this.SetPosition(nextPosition);
        // The arrival check uses the distance measured before this frame's step, compared squared
        // against mDistance2 to avoid a square root.
        if (Vector3.SqrMagnitude(toTarget) < this.mDistance2 * this.mDistance2)
        {
            this.Die();
        }
    }

    public override void Die()
    {
        base.Die();
        if (this.mEffect != null)
        {
            if (!this.mEffect.GetFinished())
            {
                this.mEffect.Finish();
            }
            this.mEffect = null;
        }
        EmptyMoveObject.FreeEmptyMoveObject(this);
    }

    /// <summary>
    /// These are no-op overrides, so the base animation methods are not run for this object.
    /// </summary>
    public override void ResetAnim()
    {
    }

    public override void PlayAnim(string animName)
    {
    }
}
