// Stand-in for the NP toolkit's Sony.NP.TusTss (console maker's online toolkit): title user storage; the player is signed out, so nothing is stored or received.
namespace Sony.NP
{
	public static class TusTss
	{
		public static event Messages.EventHandler OnTusDataSet;
		public static event Messages.EventHandler OnTusDataRecieved;
		public static event Messages.EventHandler OnTusTssError;

		public static bool IsTusBusy()
		{
			return false;
		}

		public static ErrorCode SetTusData(int nSlot, byte[] abData)
		{
			return ErrorCode.NP_ERR_NOT_SIGNED_IN;
		}

		public static ErrorCode RequestTusData(int nSlot)
		{
			return ErrorCode.NP_ERR_NOT_SIGNED_IN;
		}

		public static byte[] GetTusData()
		{
			return new byte[0];
		}

		public static ErrorCode GetLastError(out ResultCode cResult)
		{
			cResult = new ResultCode();
			return cResult.lastError;
		}
	}
}
