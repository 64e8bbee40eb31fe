// Replacement for Spine (spine-csharp): Skeleton, Slot, Bone, Attachment, and the add-on
// GameObjectAttachment that hangs a GameObject on a slot. Slots and bones come from the
// SkeletonAnimation's SkeletonData; bones keep their setup position (X, Y in skeleton space).
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
	public class Skeleton
	{
		readonly SkeletonAnimation owner;
		readonly Dictionary<string, Slot> slots = new Dictionary<string, Slot>();
		public float r = 1f, g = 1f, b = 1f, a = 1f;

		internal Skeleton(SkeletonAnimation owner) { this.owner = owner; }

		public float R { get { return r; } set { r = value; } }
		public float G { get { return g; } set { g = value; } }
		public float B { get { return b; } set { b = value; } }
		public float A { get { return a; } set { a = value; } }
		public string Skin { get; private set; }

		internal Transform Transform { get { return owner.transform; } }

		// Null for a name the data does not list; data listing no slots has every name.
		public Slot FindSlot(string slotName)
		{
			Slot slot;
			if (slots.TryGetValue(slotName, out slot)) return slot;
			SkeletonData data = owner.skeletonData ?? new SkeletonData();
			SlotData slotData = null;
			foreach (SlotData s in data.Slots) if (s.Name == slotName) slotData = s;
			if (slotData == null)
			{
				if (data.Slots.Length > 0) return null;
				slotData = new SlotData { Name = slotName };
			}
			Bone bone = new Bone();
			foreach (BoneData d in data.Bones) if (d.Name == slotData.Bone) bone = new Bone { WorldX = d.X, WorldY = d.Y };
			return slots[slotName] = new Slot(this, slotData, bone);
		}

		public void SetSkin(string skinName)
		{
			Skin = skinName;
		}

		public void SetAttachment(string slotName, string attachmentName)
		{
			Slot slot = FindSlot(slotName);
			if (slot == null) throw new System.ArgumentException("Slot not found: " + slotName);
			slot.Attachment = attachmentName == null ? null : new Attachment(attachmentName);
		}
	}

	public class Bone
	{
		public float WorldX { get; internal set; }
		public float WorldY { get; internal set; }
	}

	public class Attachment
	{
		public string Name { get; private set; }

		public Attachment(string name) { Name = name; }
	}

	public class GameObjectAttachment : Attachment
	{
		internal readonly GameObject gameObject;

		public GameObjectAttachment(GameObject gameObject, string name) : base(name) { this.gameObject = gameObject; }
	}

	public class Slot
	{
		readonly Skeleton skeleton;
		Attachment current;

		internal Slot(Skeleton skeleton, SlotData data, Bone bone) { this.skeleton = skeleton; Data = data; Bone = bone; }

		public SlotData Data { get; private set; }
		public Bone Bone { get; private set; }
		public Attachment attachment { get { return Attachment; } set { Attachment = value; } }

		// A GameObject attachment is shown: made a child of the skeleton, placed on the slot's bone
		// (its z kept) and activated. The GameObject it replaces is hidden.
		public Attachment Attachment
		{
			get { return current; }
			set
			{
				GameObjectAttachment was = current as GameObjectAttachment, now = value as GameObjectAttachment;
				current = value;
				if (was != null && was.gameObject != null && (now == null || now.gameObject != was.gameObject)) was.gameObject.SetActive(false);
				if (now == null || now.gameObject == null) return;
				Transform t = now.gameObject.transform;
				if (t.parent != skeleton.Transform) t.parent = skeleton.Transform;
				t.localPosition = new Vector3(Bone.WorldX, Bone.WorldY, t.localPosition.z);
				now.gameObject.SetActive(true);
			}
		}
	}
}
