/*
 * A scripted object that keeps two level names and saves and restores them through the save
 * system. StoreState creates a fresh SplitLevelObjectState, lets the base class fill its part,
 * then adds both names. RestoreState reads them back after the base restore, and UpdateState
 * simply stores again.
 */
using UnityEngine;

public class SplitLevel : ScriptedObject {

	public string mThisLevel;
	public string mSplitLevel;

	// Use this for initialization
	void Start () {
		// The savable ID is assigned before base.Start runs.
		m_savable.ID = 100002;

		base.Start();	
	}
	
	public override bool StoreState()
	{
		ObjectState = new SplitLevelObjectState();

		// The cast succeeds because the object was just created; the base call then fills the
		// shared fields of that same object.
		SplitLevelObjectState l_state = ObjectState as SplitLevelObjectState;

		base.StoreState();

		l_state.mSavedThisLevel = mThisLevel;
		l_state.mSavedSplitLevel = mSplitLevel;
		return true;	
	}

	public override void RestoreState(bool bForceRestore = false)
	{
		// ObjectState must hold a SplitLevelObjectState, otherwise l_state is null and reading it
		// throws.
		SplitLevelObjectState l_state = ObjectState as SplitLevelObjectState;

		// bForceRestore is not passed on; the base is always called with false.
		base.RestoreState(false);

		mThisLevel = l_state.mSavedThisLevel;
		mSplitLevel = l_state.mSavedSplitLevel;
	}
	
	public override bool UpdateState()
	{
		return StoreState();
	}
	
	public class SplitLevelObjectState : ScriptedObjectState {
		const int nVersion = 0;
		
		public string mSavedThisLevel;
		public string mSavedSplitLevel;

		public SplitLevelObjectState() {}
		
		public SplitLevelObjectState( SplitLevelObjectState state ) : base (state)
		{	
			mSavedThisLevel = state.mSavedThisLevel;
			mSavedSplitLevel = state.mSavedSplitLevel;
		}	
		
		public override ScriptedObjectState Clone()
		{
			return ( new SplitLevelObjectState( this ) );
		}
		
		public override void IO()
		{
			// The version goes through a local so the constant itself is untouched. Field order
			// here must stay the same for saving and loading.
			int l_nVersion = nVersion;
			IOStream.IO( ref l_nVersion );
			
			IOStream.IO( ref mSavedThisLevel );
			IOStream.IO( ref mSavedSplitLevel );


			base.IO();
		}
		
		public override SaveLoad.ClassID GetClassID()
		{
			return SaveLoad.ClassID.SplitLevelObjectState;
		}
	}
}
