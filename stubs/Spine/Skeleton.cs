// Stand-in for Spine runtime (Esoteric Software, spine-csharp 2.x): Skeleton, Bone, Slot.
using System.Collections.Generic;

namespace Spine {
    /// <summary>A bone of the placeholder skeleton. X/Y and WorldX/WorldY are in skeleton space
    /// (relative to the SkeletonRenderer's transform, as in Spine); placeholder bones sit at the origin.</summary>
    public class Bone {
        public string Name { get; private set; }
        public float X { get; set; }
        public float Y { get; set; }
        public float WorldX { get { return X; } }
        public float WorldY { get { return Y; } }

        public Bone(string name) {
            Name = name;
        }
    }

    public class Slot {
        public float A { get; set; } = 1;
    }

    /// <summary>The skeleton built from a SkeletonDataAsset: its slots, and bones made on first lookup
    /// (the placeholder table names no bones).</summary>
    public class Skeleton {
        public SkeletonDataAsset Data { get; private set; }
        public List<Slot> Slots { get; private set; }
        public List<Bone> Bones { get; private set; }
        internal readonly SkeletonRenderer renderer;

        internal Skeleton(SkeletonRenderer renderer, SkeletonDataAsset data) {
            this.renderer = renderer;
            Data = data;
            Slots = new List<Slot>();
            Bones = new List<Bone> { new Bone("root") };
            foreach (string name in data.SlotNames)
                Slots.Add(new Slot());
        }

        public Bone FindBone(string boneName) {
            foreach (Bone bone in Bones)
                if (bone.Name == boneName)
                    return bone;
            Bone made = new Bone(boneName);
            Bones.Add(made);
            return made;
        }
    }
}
