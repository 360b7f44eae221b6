// Stand-in for the NP toolkit's Sony.NP.ErrorCode and ResultCode (console maker's online toolkit): what a request returns, and the last error of a service.
namespace Sony.NP
{
	public enum ErrorCode
	{
		NP_OK = 0,
		SCE_OK = 0,
		NP_ERR_NOT_SIGNED_IN = 1,
	}

	public struct ResultCode
	{
		public string className;
		public ErrorCode lastError;
		public int lastErrorSCE;

		public ResultCode(string strClassName, ErrorCode eError)
		{
			className = strClassName;
			lastError = eError;
			lastErrorSCE = (int)eError;
		}
	}
}
