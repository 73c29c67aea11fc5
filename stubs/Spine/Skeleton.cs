// Stands in for the Spine runtime (namespace Spine): skeleton data, skins, slots and attachments, kept as plain state.
using System;
using System.Collections.Generic;

namespace Spine
{
    /// <summary>
    /// Spine's Attachment is abstract and takes a name; this one is concrete and has no name.
    /// </summary>
    public class Attachment
    {
    }

    public class Skin
    {
        readonly Dictionary<KeyValuePair<int, string>, Attachment> mAttachments = new Dictionary<KeyValuePair<int, string>, Attachment>();

        public Skin(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public void AddAttachment(int slotIndex, string name, Attachment attachment)
        {
            mAttachments[new KeyValuePair<int, string>(slotIndex, name)] = attachment;
        }

        public Attachment GetAttachment(int slotIndex, string name)
        {
            Attachment attachment;
            mAttachments.TryGetValue(new KeyValuePair<int, string>(slotIndex, name), out attachment);
            return attachment;
        }

        public void CopyTo(Skin skin)
        {
            foreach (KeyValuePair<KeyValuePair<int, string>, Attachment> entry in mAttachments)
                skin.mAttachments[entry.Key] = entry.Value;
        }
    }

    public class SlotData
    {
        /// <summary>
        /// No code sets this, so it stays null; Spine's SlotData gets its name in its constructor.
        /// </summary>
        public string Name { get; private set; }
    }

    public class Slot
    {
        public Slot(SlotData data)
        {
            Data = data;
        }

        public SlotData Data { get; private set; }

        public Attachment Attachment { get; set; }
    }

    public class Bone
    {
        public float WorldX { get; set; }

        public float WorldY { get; set; }
    }

    public class Animation
    {
        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; private set; }

        public float Duration { get; private set; }
    }

    public class SkeletonData
    {
        public List<SlotData> slots = new List<SlotData>();
        public List<Skin> skins = new List<Skin>();
        public List<Animation> animations = new List<Animation>();

        public Skin FindSkin(string skinName)
        {
            return skins.Find(s => s.Name == skinName);
        }

        public int FindSlotIndex(string slotName)
        {
            return slots.FindIndex(s => s.Name == slotName);
        }

        public Animation FindAnimation(string animationName)
        {
            return animations.Find(a => a.Name == animationName);
        }
    }

    public class Skeleton
    {
        public SkeletonData data;
        public List<Slot> slots = new List<Slot>();
        // the game's own switch: animations leave the slots' attachments alone when it is off
        public bool mbUseAttachmentTimeLine = true;

        public Skeleton(SkeletonData data)
        {
            this.data = data;
            foreach (SlotData slotData in data.slots)
                slots.Add(new Slot(slotData));
        }

        public bool FlipX { get; set; }

        public Skin Skin { get; set; }

        public void SetSkin(string skinName)
        {
            Skin skin = data.FindSkin(skinName);
            if (skin == null)
                throw new ArgumentException("Skin not found: " + skinName);
            // Spine's SetSkin also updates the slots' attachments from the new skin; here only
            // Skin changes.
            Skin = skin;
        }

        public Slot FindSlot(string slotName)
        {
            return slots.Find(s => s.Data.Name == slotName);
        }

        public int FindSlotIndex(string slotName)
        {
            return slots.FindIndex(s => s.Data.Name == slotName);
        }
    }
}
