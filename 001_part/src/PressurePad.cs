/*
 * Moves a pressure pad by setting the animator bool PadDown from StartEvent and StopEvent, and
 * saves that bool through the nested state class. StoreState builds a fresh snapshot, and
 * UpdateState reuses StoreState. RestoreState skips objects that reset on level load unless
 * forced, and it reads a snapshot stored earlier.
 */
using UnityEngine;

public class PressurePad : ScriptedObject
{
	public class PressurePadObjectState : ScriptedObjectState
	{
		private const int nVersion = 0;
		
		public bool m_savedAnimatorPadDown;
		
		public PressurePadObjectState() : base() { }
		
		private PressurePadObjectState(PressurePadObjectState state) : base(state)
		{
			m_savedAnimatorPadDown = state.m_savedAnimatorPadDown;
		}
		
		public override ScriptedObjectState Clone()
		{
			ScriptedObjectState newSOS = new PressurePadObjectState(this);
			return newSOS;
		}
		
		/// <summary>
		/// Writes or reads a version number, then the pad flag, then the base fields; loading must
		/// keep this exact order.
		/// </summary>
		public override void IO()
		{
			int nSavedFileVersion = 0;
			IOStream.IO(ref nSavedFileVersion);
			
			IOStream.IO(ref m_savedAnimatorPadDown);
			
			base.IO();
		}
		
		public override SaveLoad.ClassID GetClassID()
		{
			return SaveLoad.ClassID.PressurePadObjectState;
		}
	}
	
	// Built-Ins
	
	private Animator	mAnimator;
	
	// Unity Intraface
	
	private void Start()
	{
		mAnimator = GetComponent<Animator>();
		
		if (mAnimator)
		{
			mAnimator.SetBool("PadDown", false);
		}
	}
	
	public void StartEvent()
	{
		if (mAnimator)
		{
			mAnimator.SetBool("PadDown", true);
		}
	}
	
	public void StopEvent()
	{
		if (mAnimator)
		{
			mAnimator.SetBool("PadDown", false);
		}
	}
	
	// Savable Intraface
	
	public override bool StoreState()
	{
		ObjectState = new PressurePadObjectState();
		PressurePadObjectState SOS = ObjectState as PressurePadObjectState;
		
		SOS.m_savedAnimatorPadDown = mAnimator.GetBool("PadDown");
		
		base.StoreState();
		return true;
	}
	
	public override void RestoreState(bool bForceRestore = false)
	{
		if (!bForceRestore)
		{
			if (WillResetOnLevelLoad())
			{
				return;
			}
		}
		
		PressurePadObjectState SOS = ObjectState as PressurePadObjectState;
		
		base.RestoreState(false);

		mAnimator.SetBool("PadDown", SOS.m_savedAnimatorPadDown);
	}
	
	public override bool UpdateState()
	{
		return StoreState();
	}
}
