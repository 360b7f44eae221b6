/// <summary>
/// Saves which bees object an Elum bees entry points to, as an integer reference from Savable, and
/// streams it after the version.
/// </summary>
public class ElumBeesInfoState
{
	public int nVersion;
	public int m_savedBeesReference;
	public ElumBeesInfoState()
	{
	}
	public ElumBeesInfoState(Elum.BeesInfo beesInfo)
	{
		m_savedBeesReference = Savable.GetBeesReference(beesInfo.cBees);
	}
	public void IO()
	{
		int x = nVersion;
		IOStream.IO(ref x);
		IOStream.IO(ref m_savedBeesReference);
	}
}
