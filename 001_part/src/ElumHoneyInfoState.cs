/// <summary>
/// Saves an Elum honey entry as two integer references from Savable, one for the honey object and
/// one for its Bezier spline object, and streams both after the version in that order.
/// </summary>
public class ElumHoneyInfoState
{
	public int nVersion;
	public int m_savedHoneyReference;
	public int m_savedHoneySplineReference;
	public ElumHoneyInfoState()
	{
	}
	public ElumHoneyInfoState(Elum.HoneyInfo honeyInfo)
	{
		m_savedHoneyReference = Savable.GetHoneyReference(honeyInfo.cHoney);
		m_savedHoneySplineReference = Savable.GetBezierSplineGOReference(honeyInfo.cHoneySpline);
	}
	public void IO()
	{
		int x = nVersion;
		IOStream.IO(ref x);
		IOStream.IO(ref m_savedHoneyReference);
		IOStream.IO(ref m_savedHoneySplineReference);
	}
}
