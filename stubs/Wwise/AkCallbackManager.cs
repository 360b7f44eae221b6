// Stand-in for Wwise's AkCallbackManager (Audiokinetic Wwise Unity integration): the event callback type that PostEvent takes.
public static class AkCallbackManager
{
	public delegate void EventCallback(object in_cookie, AkCallbackType in_type, object in_info);
}
