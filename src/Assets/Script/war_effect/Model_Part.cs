/*
 * Sets the attachment named by attachmentPath, taken from skeletonDataSource, on one slot of the
 * skeleton.
 */
using UnityEngine;


public class ModelPart : MonoBehaviour
{
    public SkeletonDataAsset skeletonDataSource;

    [SpineAttachment(false, true, false, "", "skeletonDataSource")]
    public string attachmentPath;

    [SpineSlot]
    public string targetSlot;

    public void Apply()
    {
        var skeletonRenderer = GetComponent<SkeletonRenderer>();
        // Needs a SkeletonRenderer on this GameObject and a targetSlot that names an existing
        // slot.
        skeletonRenderer.skeleton.FindSlot(this.targetSlot).Attachment = SpineAttachment.GetAttachment(this.attachmentPath, skeletonDataSource);
    }
}
