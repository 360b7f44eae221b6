// Stand-in for Wwise's AkCallbackType (Audiokinetic Wwise Unity integration): which event callbacks PostEvent asks for.
public enum AkCallbackType
{
	AK_EndOfEvent = 0x0001,
}
