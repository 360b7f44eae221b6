using UnityEngine;


[AddComponentMenu("Scripts/StatusBoard")]
public class StatusBoard : ScriptedObject
{
    /// <summary>
    /// Snapshot of the board's ad rotation for save/load. The field order in IO must match on write
    /// and read, and any new field must be appended there as well as in the copy constructor.
    /// </summary>
    public class StatusBoardObjectState : ScriptedObjectState
    {
        private const int nVersion = 0;

        public int m_savedCurrentAd;	// current index of ad
        public int m_savedNextAd;	// next index of ad
        public int m_savedCurrentShader;	// index of shader used in ad transition
        public TimerState m_savedAdChangeState;
        public TimerState m_savedEndTransitionState;
        public bool m_savedAdTransition;	// true, if we are in ad transition
        public float m_savedAdTransitionStep;	// texture uv offset 
        public string m_strSavedCurrentAdOnScreen;	// name of add currently on screen

        public StatusBoardObjectState()
        {

        }

        private StatusBoardObjectState(StatusBoardObjectState state)
            : base(state)
        {
            m_savedCurrentAd = state.m_savedCurrentAd;
            m_savedNextAd = state.m_savedNextAd;
            m_savedCurrentShader = state.m_savedCurrentShader;
            m_savedAdChangeState = state.m_savedAdChangeState;
            m_savedEndTransitionState = state.m_savedEndTransitionState;
            m_savedAdTransition = state.m_savedAdTransition;
            m_savedAdTransitionStep = state.m_savedAdTransitionStep;
            m_strSavedCurrentAdOnScreen = state.m_strSavedCurrentAdOnScreen;
        }

        public override ScriptedObjectState Clone()
        {
            return new StatusBoardObjectState(this);
        }

        public override void IO()
        {
            // The stored version number is read into a local and never checked, so every saved
            // state must have this exact field layout.
            int nVersionIn = 0;

            // version number
            IOStream.IO(ref nVersionIn);

            IOStream.IO(ref m_savedCurrentAd);
            IOStream.IO(ref m_savedNextAd);
            IOStream.IO(ref m_savedCurrentShader);
            App.SaveLoadSystem.IOTimerState(ref m_savedAdChangeState);
            App.SaveLoadSystem.IOTimerState(ref m_savedEndTransitionState);
            IOStream.IO(ref m_savedAdTransition);
            IOStream.IO(ref m_savedAdTransitionStep);
            IOStream.IO(ref m_strSavedCurrentAdOnScreen);

            // Own fields go first and base fields last, so the stream is laid out as this class's
            // data followed by the base state.
            base.IO();
        }

        public override SaveLoad.ClassID GetClassID()
        {
            return SaveLoad.ClassID.StatusBoardObjectState;
        }
    }

    private const int numLines = 6;
    struct TextLine
    {
        public Material mat;
        public GameObject quad;
        public string text;
        public float minwidth;
    }

    TextLine[] lines = new TextLine[numLines];

    public Font font;
    public int fontsize;
    public Vector2 offset;
    public Vector2 extra;

    /// <summary>
    /// Pixel minimum widths for each rendered line. The three label lines get 128 and the three
    /// count lines get 64, in the same order as lines[].
    /// </summary>
    int[] minwidth = new int[numLines] { 128, 128, 128, 64, 64, 64 };
    public Color TextColor = Color.white;
    public Color BackgroundColor = Color.black;
    public Color AdColor = Color.white;

    // Ad Stuff
    public Texture2D[] m_ads;		// array of ads

    private Material matAd;		// material used on quad with ad
    private GameObject quadAd;	// quad with ad
    private int m_currentAd;	// current index of ad
    private int m_nextAd;	// next index of ad

    public Shader m_slideShader;	// ad transition shader
    public Shader m_fadeShader;	// ad transition shader
    private int m_currentShader;	// index of shader used in ad transition

    private bool m_adTransition;	// true, if we are in ad transition
    public float m_adChangeTime = 5.0f;	// time between ad changes (inc. transition)
    public float m_adTransitionTime = .5f;	// time of ad transition (fade/movement)
    private float m_adTransitionStep = 1.0f;	// texture uv offset 

    /// <summary>
    /// Timers are taken when the object is created, so RestoreState can overwrite their state
    /// before or after Start.
    /// </summary>
    private Timer m_adChange = TimerManager.GetTimer();		// timer to indicate ad swap
    private Timer m_endTransition = TimerManager.GetTimer();	// timer until ad transition should stop
    private string m_strCurrentAdOnScreen = string.Empty;	// name of add currently on screen

    private Shader[] m_adShaders = new Shader[2];		// stores shaders transition

    private Collider m_cCollider;

    void Start()
    {
        // Loading the lines must happen before updateText, because updateText reads lines[i].mat.
        m_cCollider = GetComponentInChildren<BoxCollider>();
        for (int i = 0; i < numLines; i++)
        {
            lines[i].quad = transform.FindChild("QuadText" + (i + 1)).gameObject;
            lines[i].mat = lines[i].quad.renderer.material;
        }
        updateText();

        quadAd = transform.FindChild("QuadAd").gameObject;

        // store shaders
        m_adShaders[0] = m_fadeShader;
        m_adShaders[1] = m_slideShader;

        // select shader
        m_currentShader = Random.Range(0, 2);

        // select ads
        m_currentAd = Random.Range(0, m_ads.Length);
        // With one ad checkNextAd cannot find a different one, so next equals current. With zero
        // ads, indexing m_ads below throws.
        m_nextAd = Random.Range(0, m_ads.Length);
        checkNextAd();

        // store name of on screen ad
        m_strCurrentAdOnScreen = m_ads[m_currentAd].name;


        // A new material instance per board, so changing its shader or textures never touches a
        // shared asset.
        matAd = new Material(m_adShaders[m_currentShader]);
        matAd.SetTexture("_MainTex", m_ads[m_currentAd]);
        matAd.SetTexture("_NextTex", m_ads[m_nextAd]);
        matAd.SetFloat("_OffsetAd", m_adTransitionStep);
        matAd.SetColor("_Color", AdColor);

        quadAd.renderer.material = matAd;

        m_adChange.Start(m_adChangeTime);

        base.Start();
    }

    void OnDestroy()
    {
        for (int i = 0; i < numLines; i++)
        {
            // Only RenderTextures made by text2texture are released. A RenderTexture's GPU memory
            // is not freed by garbage collection alone.
            if (lines[i].mat != null && lines[i].mat.mainTexture != null && lines[i].mat.mainTexture is RenderTexture)
            {
                (lines[i].mat.mainTexture as RenderTexture).Release();
                Destroy(lines[i].mat.mainTexture);
            }
        }
        base.OnDestroy();
    }

    void Update()
    {
        // The change timer fires once every m_adChangeTime seconds (default 5) and is reset so it
        // fires once per cycle.
        if (m_adChange != null && m_adChange.State == Timer.TimerState.Expired)
        {
            m_adChange.Reset();
            // start ad transition
            changeAdd();
        }

        if (m_endTransition != null && m_endTransition.State == Timer.TimerState.Expired)
        {
            m_endTransition.Reset();
            // end ad transition
            endTransition();
        }

        if (m_adTransition)
        {
            // CountdownDuration is read from the change timer, which Reset() left counting up from
            // 0 when the transition began. The step is eased from 1 to 0 by SmoothStep. For example, with t = 0.5 the
            // step is 0.5.
            float t = Mathf.Clamp01(m_adChange.CountdownDuration / m_adTransitionTime);
            m_adTransitionStep = Mathf.SmoothStep(1.0f, 0.0f, t);
            matAd.SetFloat("_OffsetAd", m_adTransitionStep);
        }

        // if we are on level after cutscene or normal 
        // level we check for ads "coming soon" achievement
        if (TransformUtilities.TransformOnScreen(transform, App.camera.camera))
        {
            // The coming-soon check only runs while the board is on camera and the player is
            // active in gameplay.
            if (App.abe != null && App.abe.IsActiveInGameplay())
            {
                App.getInstance().CheckComingSoon(m_strCurrentAdOnScreen);
            }
        }
    }

    public void updateText()
    {
        lines[0].text = LanguageManager.GetText("env_statusboard_employees") + ":";
        lines[1].text = LanguageManager.GetText("env_statusboard_casualties") + ":";
        lines[2].text = LanguageManager.GetText("env_statusboard_escapees") + ":";
        // When m_b99Muds is set, the employee count always shows 99 instead of the live count.
        if (App.getInstance().m_b99Muds)
            lines[3].text = "99";
        else
            lines[3].text = App.getInstance().MudokonCount.ToString();
        lines[4].text = App.getInstance().MudokonsKilled.ToString();
        lines[5].text = App.getInstance().MudokonsRescued.ToString();

        for (int i = 0; i < numLines; i++)
        {
            // Each call replaces the line textures. The old RenderTexture is released first so
            // repeated language or count updates don't leak GPU memory.
            if (lines[i].mat.mainTexture != null && lines[i].mat.mainTexture is RenderTexture)
            {
                (lines[i].mat.mainTexture as RenderTexture).Release();
                Destroy(lines[i].mat.mainTexture);
            }
            lines[i].mat.mainTexture = App.text2texture.RenderString(Text2Texture.eIconSet.LedScreen, offset, extra, font, fontsize, TextColor, BackgroundColor, lines[i].text, TextAnchor.UpperRight, minwidth[i]);
        }
    }

    // starts the transition of to two ads
    private void changeAdd()
    {
        m_adTransition = true;
        // The end timer runs for m_adTransitionTime (default 0.5s). When it expires, endTransition
        // swaps the textures.
        m_endTransition.Start(m_adTransitionTime);
    }

    // end of ad transition
    void endTransition()
    {
        // select new shader
        m_currentShader = Random.Range(0, 2);
        // The new shader is applied before the textures, so the next transition may use fade or
        // slide.
        matAd.shader = m_adShaders[m_currentShader];

        // select new ad textures
        m_currentAd = m_nextAd;
        m_nextAd = Random.Range(0, m_ads.Length);
        checkNextAd();

        // store name of current ad on screen
        m_strCurrentAdOnScreen = m_ads[m_currentAd].name;

        matAd.SetTexture("_MainTex", m_ads[m_currentAd]);
        matAd.SetTexture("_NextTex", m_ads[m_nextAd]);

        // ad transition finished
        matAd.SetFloat("_OffsetAd", 1.0f);
        m_adTransition = false;

        m_adChange.Start(m_adChangeTime);
    }

    // ensure, that the next ad is a newly selected one
    private void checkNextAd()
    {
        // The loop is guarded by Length > 1 because with a single ad it would never end.
        while (m_currentAd == m_nextAd && m_ads.Length > 1)
        {
            m_nextAd = Random.Range(0, m_ads.Length);
        }
    }

    public override bool StoreState()
    {
        // A fresh state object is created on each store, so earlier snapshots kept by the save
        // system are not changed.
        ObjectState = new StatusBoardObjectState();

        // re-set local ref
        StatusBoardObjectState localObjectState = ObjectState as StatusBoardObjectState;

        localObjectState.m_savedCurrentAd = m_currentAd;
        localObjectState.m_savedNextAd = m_nextAd;
        localObjectState.m_savedCurrentShader = m_currentShader;
        localObjectState.m_savedAdChangeState = Savable.SaveTimerState(m_adChange);
        localObjectState.m_savedEndTransitionState = Savable.SaveTimerState(m_endTransition);
        localObjectState.m_savedAdTransition = m_adTransition;
        localObjectState.m_savedAdTransitionStep = m_adTransitionStep;
        localObjectState.m_strSavedCurrentAdOnScreen = m_strCurrentAdOnScreen;

        base.StoreState();

        return true;
    }

    public override void RestoreState(bool bForceRestore = false)
    {
        // Objects that reset on level load keep their Start values unless the restore is forced.
        if (!bForceRestore && WillResetOnLevelLoad())
            return;

        // re-set local ref
        StatusBoardObjectState localObjectState = ObjectState as StatusBoardObjectState;

        // The base state is restored before the ad fields, which are then applied to the material.
        base.RestoreState(false);

        m_currentAd = localObjectState.m_savedCurrentAd;
        m_nextAd = localObjectState.m_savedNextAd;

        m_currentShader = localObjectState.m_savedCurrentShader;
        Savable.RestoreTimerState(localObjectState.m_savedAdChangeState, ref m_adChange);
        Savable.RestoreTimerState(localObjectState.m_savedEndTransitionState, ref m_endTransition);

        m_adTransition = localObjectState.m_savedAdTransition;
        m_adTransitionStep = localObjectState.m_savedAdTransitionStep;
        m_strCurrentAdOnScreen = localObjectState.m_strSavedCurrentAdOnScreen;

        // This needs matAd, which is only created in Start, so a restore must not run before
        // Start.
        RestoreAdShader();

        updateText();
    }

    public override bool UpdateState()
    {
        return StoreState();
    }

    // restores (acitves) ad shader
    private void RestoreAdShader()
    {
        matAd.shader = m_adShaders[m_currentShader];

        matAd.SetTexture("_MainTex", m_ads[m_currentAd]);
        matAd.SetTexture("_NextTex", m_ads[m_nextAd]);
        matAd.SetFloat("_OffsetAd", m_adTransitionStep);
    }
}
