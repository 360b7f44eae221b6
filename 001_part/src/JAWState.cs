/// <summary>
/// Runs a state through three callbacks, one each for entering, updating and leaving, which Enter,
/// Execute and Exit invoke. Both the constructor and Init wrap plain Actions as StateMethod
/// delegates.
/// </summary>
public class JAWState
{
	public delegate void StateMethod();

	public StateMethod m_cEnter;
	public StateMethod m_cExecute;
	public StateMethod m_cExit;

	/// <summary>
	/// The delegates start null here, so Init must be called before Enter, Execute or Exit.
	/// </summary>
	public JAWState ()
	{
	}

	public JAWState(System.Action cEnter, System.Action cExecute, System.Action cExit)
	{
		m_cEnter = new StateMethod(cEnter);
		m_cExecute = new StateMethod(cExecute);
		m_cExit = new StateMethod(cExit);
	}

	public void Init(System.Action cEnter, System.Action cExecute, System.Action cExit)
	{
		m_cEnter = new StateMethod(cEnter);
		m_cExecute = new StateMethod(cExecute);
		m_cExit = new StateMethod(cExit);
	}

	public void Enter ()
	{
		m_cEnter();
	}

	public void Execute ()
	{
		m_cExecute();
	}

	public void Exit ()
	{
		m_cExit();
	}

}
