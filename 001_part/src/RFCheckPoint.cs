/*
 * Gives the checkpoint its own saved state type: StoreState creates an RFCheckpointObjectState on
 * first use, the base class fills it, and IO puts a version number before the base fields.
 */
using UnityEngine;

/// <summary>
/// The RF checkpoint marker; its snapshot has its own class ID.
/// </summary>
public class RFCheckPoint : CheckPointBase
{
	public class RFCheckpointObjectState : CheckpointBaseObjectState
	{
		private const int nVersion = 0;

		public RFCheckpointObjectState()
		{
		}

		public RFCheckpointObjectState(RFCheckpointObjectState state) : base(state)
		{
		}

		public override ScriptedObjectState Clone()
		{
			return new RFCheckpointObjectState(this);
		}

		public override void IO()
		{
			int a = nVersion;
			IOStream.IO(ref a);
			base.IO();
		}

		public override SaveLoad.ClassID GetClassID()
		{
			return SaveLoad.ClassID.RFCheckpointObjectState;
		}
	}

	public override bool StoreState()
	{
		// An existing state object is reused.
		if (ObjectState == null)
		{
			ObjectState = new RFCheckpointObjectState();
		}
		return base.StoreState();
	}
}
