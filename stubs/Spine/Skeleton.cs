// Stand-in for the Spine runtime (Spine.Skeleton, Spine.SkeletonData, Spine.Bone, Spine.Slot, Spine.Attachment): the
// posed instance of a skeleton. It keeps its tint (R, G, B, A) and the bones and slots named in its SkeletonData;
// FindBone/FindSlot look them up by name (null when absent). A slot keeps the attachment and tint set on it. Nothing
// is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Skeleton
    {
        private readonly List<Bone> _bones = new List<Bone>();
        private readonly List<Slot> _slots = new List<Slot>();

        public Skeleton(SkeletonData data)
        {
            Data = data ?? new SkeletonData();
            foreach (BoneData boneData in Data.Bones)
            {
                _bones.Add(new Bone(boneData.Name));
            }
            foreach (SlotData slotData in Data.Slots)
            {
                Slot slot = new Slot(slotData.Name, FindBone(slotData.BoneName));
                if (!string.IsNullOrEmpty(slotData.AttachmentName))
                {
                    slot.Attachment = new Attachment(slotData.AttachmentName);
                }
                _slots.Add(slot);
            }
        }

        public SkeletonData Data { get; private set; }

        public float R = 1f;
        public float G = 1f;
        public float B = 1f;
        public float A = 1f;

        public void SetColor(Color color)
        {
            R = color.r;
            G = color.g;
            B = color.b;
            A = color.a;
        }

        public Bone FindBone(string boneName)
        {
            return _bones.Find(b => b.Name == boneName);
        }

        public Slot FindSlot(string slotName)
        {
            return _slots.Find(s => s.Name == slotName);
        }
    }

    /// <summary>The setup data of a skeleton: size and the names of its bones and slots.</summary>
    public class SkeletonData
    {
        public string Name = "";
        public float Width;
        public float Height;
        public readonly List<BoneData> Bones = new List<BoneData>();
        public readonly List<SlotData> Slots = new List<SlotData>();
    }

    public class BoneData
    {
        public string Name;
    }

    public class SlotData
    {
        public string Name;
        public string BoneName;
        public string AttachmentName;
    }

    public class Bone
    {
        public Bone(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class Slot
    {
        public Slot(string name, Bone bone)
        {
            Name = name;
            Bone = bone;
        }

        public string Name { get; private set; }
        public Bone Bone { get; private set; }

        /// <summary>What the slot shows; null shows nothing.</summary>
        public Attachment Attachment { get; set; }

        public float R = 1f;
        public float G = 1f;
        public float B = 1f;
        public float A = 1f;

        public void SetColor(Color color)
        {
            R = color.r;
            G = color.g;
            B = color.b;
            A = color.a;
        }
    }

    public class Attachment
    {
        public Attachment(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>A loaded texture atlas; Dispose releases its pages.</summary>
    public class Atlas : IDisposable
    {
        public Atlas(string text)
        {
            Text = text ?? "";
        }

        public string Text { get; private set; }
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
            Text = "";
        }
    }
}
