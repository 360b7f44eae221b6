public partial class Explosive
{
	/// <summary>
	/// Saved fields for Explosive, streamed after the StateDrivenObjectState base data is laid out
	/// by base.IO.
	/// </summary>
	public class ExplosiveObjectState : StateDrivenObjectState
	{
		private const int nVersion = 0;

		public bool m_savedAlive;

		public bool m_savedEnabledExplosive;

		public bool m_savedActivatedExplosive;

		public int m_savedActivatedByReference;

		public bool m_bSavedZappableHasBeenZapped;

		public bool m_bSavedChainExplosionHappening;

		public TimerState m_cSavedChainedExplosionTimer;

		public Explosion.ExplosionSource m_eSavedChainExplosionSource;

		public ExplosiveObjectState()
		{
		}

		/// <summary>
		/// Copy constructor behind Clone; the timer snapshot is assigned directly.
		/// </summary>
		public ExplosiveObjectState(ExplosiveObjectState state)
			: base(state)
		{
			m_savedAlive = state.m_savedAlive;
			m_savedEnabledExplosive = state.m_savedEnabledExplosive;
			m_savedActivatedExplosive = state.m_savedActivatedExplosive;
			m_savedActivatedByReference = state.m_savedActivatedByReference;
			m_bSavedZappableHasBeenZapped = state.m_bSavedZappableHasBeenZapped;
			m_bSavedChainExplosionHappening = state.m_bSavedChainExplosionHappening;
			m_cSavedChainedExplosionTimer = state.m_cSavedChainedExplosionTimer;
			m_eSavedChainExplosionSource = state.m_eSavedChainExplosionSource;
		}

		public override ScriptedObjectState Clone()
		{
			return new ExplosiveObjectState(this);
		}

		public override void IO()
		{
			// Version 0 is streamed first, and the fields follow in a fixed order that forms the
			// saved layout; changing the order changes what existing saves decode to.
			int nVersion = 0;
			IOStream.IO(ref nVersion);
			IOStream.IO(ref m_savedAlive);
			IOStream.IO(ref m_savedEnabledExplosive);
			IOStream.IO(ref m_savedActivatedExplosive);
			IOStream.IO(ref m_savedActivatedByReference);
			IOStream.IO(ref m_bSavedZappableHasBeenZapped);
			IOStream.IO(ref m_bSavedChainExplosionHappening);
			App.SaveLoadSystem.IOTimerState(ref m_cSavedChainedExplosionTimer);
			// The source enum goes through IOEnum, and the timer state through the save system's
			// IOTimerState.
			IOStream.IOEnum(ref m_eSavedChainExplosionSource);
			base.IO();
		}

		public override SaveLoad.ClassID GetClassID()
		{
			return SaveLoad.ClassID.ExplosiveObjectState;
		}
	}
}
