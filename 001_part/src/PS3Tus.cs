/*
 * Saves and loads one byte blob in Sony NP TUS storage through a request-then-event pattern.
 * TusSetData and TusGetData check state, record the caller's callback and start the request. The
 * plugin later raises OnTusDataSet, OnTusDataRecieved or OnTusTssError, and the matching handler
 * clears the busy flag and invokes the stored callback once. Only one save or load may be in
 * flight at a time, and TusError reports whether the last one failed.
 */
using Sony.NP;
using UnityEngine;

public class PS3Tus : MonoBehaviour
{
	/// <summary>
	/// 512 × 1024 = 524288 bytes; larger blobs are rejected before any request is made.
	/// </summary>
	const int m_maxDataSize = 512*1024;

	bool m_bLoading = false;
	bool m_bSaving = false;
	private bool m_bError = false;

	public bool TusError
	{
		set
		{
			this.m_bError = value;
		}
		get
		{
			return this.m_bError;
		}
	}

	public delegate void OnLoadedDelegate( ref byte[] bytes );
	public delegate void OnSavedDelegate();

	event OnLoadedDelegate m_loadedCallback;
	event OnSavedDelegate m_savedCallback;

	void TusLog( string s )
	{
	}

	void Awake()
	{
		TusLog( "PS3Tus Awake init" );
		Sony.NP.TusTss.OnTusDataSet += this.OnTusDataSet;
		Sony.NP.TusTss.OnTusDataRecieved += this.OnGotTusData;
		Sony.NP.TusTss.OnTusTssError += this.OnTusTssError;
	}

	public bool TusSetData( byte[] data, OnSavedDelegate callback = null )
	{
		// Sign-in and plugin idleness are checked before the size and the local flags, so a busy
		// plugin only produces the generic "can't set data" message.
		if ( User.IsSignedIn && !TusTss.IsTusBusy() )
		{
			TusLog( "PS3Tus TusSetData Data size: " + data.Length );

			if ( data.Length > m_maxDataSize )
			{
				TusLog( "PS3Tus TusSetData ERROR Data size too large" );
				return false;
			}

			if ( m_bLoading || m_bSaving )
			{
				TusLog( "PS3Tus TusSetData ERROR already loading or saving" );
				return false;
			}

			m_bSaving = true;
			TusError = false;

			// The callback is stored before the request starts so the completion handler can find
			// it, and it is cleared again if the request is refused.
			m_savedCallback = callback;

			// Index 1 is also what TusGetData requests, so both methods work on the same stored
			// entry.
			ErrorCode setResult = Sony.NP.TusTss.SetTusData( 1, data );

			if ( setResult != ErrorCode.NP_OK )
			{
				TusLog( "PS3Tus TusSetData ERROR: " + setResult );
				m_bSaving = false;
				m_savedCallback = null;
				return false;
			}

			return true;
		}
		else
		{
			TusLog( "PS3Tus TusSetData ERROR can't set data" );
			return false;
		}
	}

	public bool TusGetData( OnLoadedDelegate callback = null )
    {
		if ( User.IsSignedIn && !TusTss.IsTusBusy() )
		{
			TusLog( "PS3Tus TusGetData" );

			if ( m_bLoading || m_bSaving )
			{
				TusLog( "PS3Tus TusGetData ERROR already loading or saving" );
				return false;
			}

			m_bLoading = true;
			TusError = false;

			m_loadedCallback = callback;

			ErrorCode requestResult = Sony.NP.TusTss.RequestTusData( 1 );

			if ( requestResult != ErrorCode.NP_OK )
			{
				TusLog( "PS3Tus TusGetData ERROR: " + requestResult );
				m_bLoading = false;
				m_loadedCallback = null;
				return false;
			}

			return true;
		}
		else
		{
			TusLog( "PS3Tus TusGetData ERROR can't get data" );
			return false;
		}
	}

	/// <summary>
	/// An error ends whichever request was pending. A load callback receives an empty array and a
	/// save callback is called as if the save had completed, so callers must check TusError to tell
	/// success from failure.
	/// </summary>
	void OnTusTssError( Messages.PluginMessage msg )
	{
        ResultCode resultCode = new ResultCode();
        TusTss.GetLastError( out resultCode );

		TusLog( "PS3Tus OnTusTssError" );
		TusLog( resultCode.className + ": " + resultCode.lastError + ", sce error 0x" + resultCode.lastErrorSCE.ToString( "X8" ) );

		m_bSaving = false;
		m_bLoading = false;
		TusError = true;

		// The callbacks are copied and cleared before being invoked, so a callback can start a new
		// save or load without having its own newly stored callback wiped.
		OnLoadedDelegate loadedCallback = m_loadedCallback;
		OnSavedDelegate savedCallback = m_savedCallback;
		m_loadedCallback = null;
		m_savedCallback = null;

		if ( loadedCallback != null )
		{
			byte[] emptyData = new byte[0];
			loadedCallback(ref emptyData);
		}

		if ( savedCallback != null )
		{
			TusLog( "PS3Tus Saved Callback" );
			savedCallback();
		}
	}

	void OnTusDataSet( Messages.PluginMessage msg )
	{
		TusLog( "PS3Tus OnTusDataSet Event: " + msg.type );

		m_bSaving = false;

		OnSavedDelegate savedCallback = m_savedCallback;
		m_savedCallback = null;

		if ( savedCallback != null )
		{
			TusLog( "PS3Tus Saved Callback" );
			savedCallback();
		}
	}

	void OnGotTusData( Messages.PluginMessage msg )
	{
		TusLog( "PS3Tus Got TUS Data" );

		byte[] bytes = Sony.NP.TusTss.GetTusData();

		TusLog( " Data size: " + bytes.Length );

		m_bLoading = false;

		OnLoadedDelegate loadedCallback = m_loadedCallback;
		m_loadedCallback = null;

		if ( loadedCallback != null )
		{
            loadedCallback( ref bytes );
		}
	}
}
