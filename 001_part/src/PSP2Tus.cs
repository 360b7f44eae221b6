/*
 * Saves and loads one user storage slot through the Sony NP TUS plugin, each operation
 * asynchronous with an optional completion callback. TusSetData and TusGetData check sign-in, the
 * plugin's busy state and this component's own loading and saving flags, so only one load or save
 * runs at a time. They then set the flag, store the callback and start the request. The data-set,
 * data-received and error events clear the flags and hand control back. A load gets its bytes, a
 * save gets a plain call, and an error gives a load an empty array and sets TusError.
 */
using UnityEngine;

public class PSP2Tus : MonoBehaviour
{
    /// <summary>
    /// Upper bound on a save: 512 * 1024 = 524,288 bytes. Larger arrays are refused before any
    /// request.
    /// </summary>
    private const int m_maxDataSize = (512 * 1024);
    bool m_bLoading = false;
    bool m_bSaving = false;
    bool m_bError = false;

    /// <summary>
    /// Cleared when a load or save is started and set by OnTusTssError; callers can also reset it
    /// through the setter.
    /// </summary>
    public bool TusError 
	{
		get
		{
			return(m_bError);
		}
		set
		{
			m_bError = value; 
		}
	}
    

    public delegate void OnLoadedDelegate(ref byte[] bytes);
    public delegate void OnSavedDelegate();

    /// <summary>
    /// One pending callback per direction. The event handlers take and null them, so each fires at
    /// most once.
    /// </summary>
    private event OnLoadedDelegate m_loadedCallback;
    private event OnSavedDelegate m_savedCallback;

    
    private void TusLog(string s)
    {
    }

    /// <summary>
    ///     Awake
    /// </summary>
    void Awake()
    {
        TusLog("PSP2Tus Awake init");
        Sony.NP.TusTss.OnTusDataSet += new Sony.NP.Messages.EventHandler(OnTusDataSet);
        Sony.NP.TusTss.OnTusDataRecieved += new Sony.NP.Messages.EventHandler(OnGotTusData);
        Sony.NP.TusTss.OnTusTssError += new Sony.NP.Messages.EventHandler(OnTusTssError);
    }

    public bool TusSetData(byte[] data, OnSavedDelegate callback = null)
    {      
        if (Sony.NP.User.IsSignedIn && !Sony.NP.TusTss.IsTusBusy())
        {
            // data must not be null, since its Length is read before any other check.
            TusLog( "PSP2Tus TusSetData Data size: " + data.Length);
            if (data.Length > m_maxDataSize)
            {
                TusLog( "PSP2Tus TusSetData ERROR Data size too large");
                return (false);
            }
            // Load and save share one in-flight state: either flag blocks both methods.
            if (m_bLoading == true || m_bSaving == true)
            {
                TusLog( "PSP2Tus TusSetData ERROR already loading or saving");
                return (false);
            }
            else
            {
                m_bSaving = true;
                TusError = false;

                m_savedCallback = callback;

                // Slot 1 is used by both save and load.
                Sony.NP.ErrorCode response = Sony.NP.TusTss.SetTusData(1, data);

                // A synchronous failure undoes the flag and callback, so the next call can proceed
                // at once.
                if (response != Sony.NP.ErrorCode.SCE_OK)
                {
                    TusLog("PSP2Tus TusSetData ERROR: " + response.ToString());
                    m_bSaving = false;
                    m_savedCallback = null;
                    return (false);
                }
                return (true);
            }
        }
        TusLog("PSP2Tus TusSetData ERROR can't set data");
        return (false);
    }

    public bool TusGetData(OnLoadedDelegate callback = null)
    {
        if (Sony.NP.User.IsSignedIn && !Sony.NP.TusTss.IsTusBusy())
        {
            TusLog( "PSP2Tus TusGetData");
            if (m_bLoading == true || m_bSaving == true)
            {
                TusLog("PSP2Tus TusGetData ERROR already loading or saving");
                return (false);
            }
            else
            {
                m_bLoading = true;
                TusError = false;

                m_loadedCallback = callback;

                Sony.NP.ErrorCode response = Sony.NP.TusTss.RequestTusData(1);

                if (response != Sony.NP.ErrorCode.SCE_OK)
                {
                    TusLog("PSP2Tus TusGetData ERROR: " + response.ToString());
                    m_bLoading = false;
                    m_loadedCallback = null;
                    return (false);
                }
                return (true);
            }
        }
        TusLog("PSP2Tus TusGetData ERROR can't get data");
        return (false);
    }

    void OnTusTssError(Sony.NP.Messages.PluginMessage msg)
    {
        Sony.NP.ResultCode error = new Sony.NP.ResultCode();
        Sony.NP.TusTss.GetLastError(out error);

        TusLog("PSP2Tus OnTusTssError");
        TusLog(error.className + ": " + error.lastError + ", sce error 0x" + error.lastErrorSCE.ToString("X8"));
        // The handler does not tell which operation failed, so it clears both flags and completes
        // whichever callbacks are pending.
        m_bSaving = false;
        m_bLoading = false;
        TusError = true;
        // Callbacks are copied and nulled before being invoked, so a callback that starts a new
        // load or save keeps its newly stored callback.
        OnLoadedDelegate loaded = m_loadedCallback;
        OnSavedDelegate saved = m_savedCallback;
        m_loadedCallback = null;
        m_savedCallback = null;
        if(loaded != null)
        {
            // A failed load is reported as an empty array, not null; check TusError to tell it
            // apart from empty stored data.
            byte[] bytes = new byte[0];
            loaded(ref bytes);
        }
        if(saved != null)
        {
            TusLog("PSP2Tus Saved Callback");
            saved();
        }
    }

    void OnTusDataSet(Sony.NP.Messages.PluginMessage msg)
    {
        TusLog("PSP2Tus OnTusDataSet Event: " + msg.type);
        m_bSaving = false;
        OnSavedDelegate saved = m_savedCallback;
        m_savedCallback = null;
        if (saved != null)
        {
            TusLog("PSP2Tus Saved Callback");
            saved();
        }
    }

    void OnGotTusData(Sony.NP.Messages.PluginMessage msg)
    {
        TusLog("PSP2Tus Got TUS Data");
        byte[] bytes = Sony.NP.TusTss.GetTusData();
        TusLog(" Data size: " + bytes.Length);
        m_bLoading = false;
        // Uses the same take-then-clear order as the error handler.
        OnLoadedDelegate loaded = m_loadedCallback;
        m_loadedCallback = null;
        if(loaded != null)
        {
            loaded(ref bytes);
        }
    }

}
