/*
 * Gives checkpoint markers a saved state of their own type: StoreState creates a
 * CheckpointBaseObjectState when none exists yet, then lets ScriptedObject store into it, and the
 * state's IO passes a version number through IOStream ahead of the base fields.
 */
using UnityEngine;

/// <summary>
/// Base of the level's checkpoint markers; its checkpoint snapshot is its own state class.
/// </summary>
public class CheckPointBase : ScriptedObject
{
	public class CheckpointBaseObjectState : ScriptedObjectState
	{
		private const int nVersion = 0;

		public CheckpointBaseObjectState()
		{
		}

		public CheckpointBaseObjectState(CheckpointBaseObjectState state) : base(state)
		{
		}

		public override ScriptedObjectState Clone()
		{
			return new CheckpointBaseObjectState(this);
		}

		public override void IO()
		{
			// A const cannot be passed by ref, so the version goes through a local copy.
			int a = nVersion;
			IOStream.IO(ref a);
			base.IO();
		}

		public override SaveLoad.ClassID GetClassID()
		{
			return SaveLoad.ClassID.CheckpointBaseObjectState;
		}
	}

	public override bool StoreState()
	{
		// Only created when missing, so an existing state object is reused on later stores.
		if (ObjectState == null)
		{
			ObjectState = new CheckpointBaseObjectState();
		}
		return base.StoreState();
	}
}
