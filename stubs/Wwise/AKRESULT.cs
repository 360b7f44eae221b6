// Stand-in for Wwise's AKRESULT (Audiokinetic Wwise Unity integration): the result of a sound engine call.
public enum AKRESULT
{
	AK_Success = 1,
}
