// Stand-in for the NP toolkit's Sony.NP.TusTss (console maker's online toolkit): title user storage, one byte block per slot, kept in memory while the stand-in player is signed in.
using System.Collections.Generic;

namespace Sony.NP
{
	public static class TusTss
	{
		public static event Messages.EventHandler OnTusDataSet;
		public static event Messages.EventHandler OnTusDataRecieved;
		public static event Messages.EventHandler OnTusTssError;

		static Dictionary<int, byte[]> s_dicSlots = new Dictionary<int, byte[]>();
		static byte[] s_abReceived = new byte[0];
		static ResultCode s_cLastError;
		static bool s_bBusy;

		public static bool IsTusBusy()
		{
			return s_bBusy;
		}

		/// <summary>
		/// OnTusDataSet follows once the copy of the data is stored.
		/// </summary>
		public static ErrorCode SetTusData(int nSlot, byte[] abData)
		{
			if (!User.IsSignedIn)
			{
				return ErrorCode.NP_ERR_NOT_SIGNED_IN;
			}
			byte[] abCopy = (byte[])abData.Clone();
			s_bBusy = true;
			Main.Post(delegate
			{
				s_bBusy = false;
				if (Answer())
				{
					s_dicSlots[nSlot] = abCopy;
					Main.Raise(OnTusDataSet, "TusDataSet");
				}
			});
			return ErrorCode.NP_OK;
		}

		/// <summary>
		/// OnTusDataRecieved follows; GetTusData then gives the slot's data (empty if nothing was stored).
		/// </summary>
		public static ErrorCode RequestTusData(int nSlot)
		{
			if (!User.IsSignedIn)
			{
				return ErrorCode.NP_ERR_NOT_SIGNED_IN;
			}
			s_bBusy = true;
			Main.Post(delegate
			{
				s_bBusy = false;
				if (Answer())
				{
					byte[] abData;
					s_abReceived = s_dicSlots.TryGetValue(nSlot, out abData) ? (byte[])abData.Clone() : new byte[0];
					Main.Raise(OnTusDataRecieved, "TusDataRecieved");
				}
			});
			return ErrorCode.NP_OK;
		}

		public static byte[] GetTusData()
		{
			return s_abReceived;
		}

		public static ErrorCode GetLastError(out ResultCode cResult)
		{
			cResult = s_cLastError;
			return cResult.lastError;
		}

		static bool Answer()
		{
			return Main.Answer("TusTss", OnTusTssError, ref s_cLastError);
		}
	}
}
