/*
 * A Unity component that, once switched on, loads game levels one after another from a fixed list
 * on a timer. Start builds the ordered list of scene and entry-point pairs and turns the one-based
 * m_StartLevel into a zero-based index. Update counts m_fTimeout down each frame; when it runs out
 * it resets the save through App, switches to the current entry with a fade, and moves the index
 * on. OnGUI draws a one-line status box from the same fields that Update changes. Unity calls
 * Start before the first Update, so the list is filled before any load can happen.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// This script do a load of each level one after another
/// </summary>
public class SmokeTest : MonoBehaviour
{
    /// <summary>
    /// One list entry: the scene to load and the entry point to arrive at in it. Start creates a
    /// new instance for every Add, so no two entries share an object.
    /// </summary>
    public class sceneData
    {
        public LevelList.ScriptedEventLevels m_scene;
        public EntryPoint.IdName m_entryPoint;
    };

    /// <summary>
    /// Zero-based index into m_levelList of the entry loaded at the next timeout. With looping off
    /// it is left equal to m_levelList.Count after the last load, which OnGUI shows as "end".
    /// </summary>
    private int m_nextLevel;
    /// <summary>
    /// Number of loads triggered so far. It only feeds the OnGUI status line.
    /// </summary>
    private int m_loadCount;
    /// <summary>
    /// Seconds left before the next load. Update counts it down and refills it from m_fDelayTime
    /// after each load.
    /// </summary>
    private float m_fTimeout;

    /// <summary>
    /// Seconds between loads. Start also seeds the countdown with it, so the first load waits a
    /// full delay too.
    /// </summary>
    public float m_fDelayTime = 30.0f;
    /// <summary>
    /// Master switch. While it is false, Update only blocks player input. Update clears it itself
    /// after the last entry when m_bLoop is false.
    /// </summary>
    public bool m_bOn = false;
    /// <summary>
    /// On reaching the end of the list, go back to the first entry instead of stopping.
    /// </summary>
    public bool m_bLoop = false;
    /// <summary>
    /// Keeps m_nextLevel fixed, so the same entry is loaded again at every timeout. The end-of-list
    /// check is then never reached, so m_bLoop has no effect.
    /// </summary>
    public bool m_bLoopSingleLevel = false;
    /// <summary>
    /// One-based position in m_levelList of the first entry to load. Start clamps values below 1 to
    /// 1.
    /// </summary>
    public int m_StartLevel = 1;

    /// <summary>
    /// Entries in load order, filled once in Start. The same scene can appear more than once with
    /// different entry points.
    /// </summary>
    private List<SmokeTest.sceneData> m_levelList = new List<SmokeTest.sceneData>();


	void Start()
	{
	    // A value of 0 or -3 becomes 1, so the index computed below is never negative.
	    if ( m_StartLevel < 1 )
	        m_StartLevel = 1;

	    // Converts from one-based to zero-based. For example, m_StartLevel 1 gives index 0
	    // (Zulag1_p1), and 5 gives index 4 (Stockyards).
	    m_nextLevel = m_StartLevel - 1;
        m_loadCount = 0;
        m_fTimeout = m_fDelayTime;
        // One variable is reused for every entry. Each block assigns a fresh sceneData before
        // filling it, otherwise all Adds would point at the same object.
        SmokeTest.sceneData sdata;

		// The order of the Adds below is the order in which Update loads the entries and in which
		// m_StartLevel counts. Inserting an entry shifts the position of every later one.
		sdata = new sceneData();
		sdata.m_scene = LevelList.ScriptedEventLevels.Zulag1_p1;
		sdata.m_entryPoint = EntryPoint.IdName.A;
		m_levelList.Add(sdata);
		
		sdata = new sceneData();
		sdata.m_scene = LevelList.ScriptedEventLevels.Zulag1_p2_1;
		sdata.m_entryPoint = EntryPoint.IdName.B;
		m_levelList.Add(sdata);
		
		sdata = new sceneData();
		sdata.m_scene = LevelList.ScriptedEventLevels.Zulag1_p2_2;
		sdata.m_entryPoint = EntryPoint.IdName.Q;
		m_levelList.Add(sdata);
		
		sdata = new sceneData();
		sdata.m_scene = LevelList.ScriptedEventLevels.Zulag1_p3;
		sdata.m_entryPoint = EntryPoint.IdName.P;
		m_levelList.Add(sdata);
		
		sdata = new sceneData();
		sdata.m_scene = LevelList.ScriptedEventLevels.Stockyards;
		sdata.m_entryPoint = EntryPoint.IdName.Y;		
		m_levelList.Add(sdata);
		
		sdata = new sceneData();
		sdata.m_scene = LevelList.ScriptedEventLevels.FreeFireZone;
		sdata.m_entryPoint = EntryPoint.IdName.X;		
		m_levelList.Add(sdata);
		
		sdata = new sceneData();
		sdata.m_scene = LevelList.ScriptedEventLevels.Monsaic_p1;
		sdata.m_entryPoint = EntryPoint.IdName.M;		
		m_levelList.Add(sdata);
		
		sdata = new sceneData();
		sdata.m_scene = LevelList.ScriptedEventLevels.Monsaic_p2;
		sdata.m_entryPoint = EntryPoint.IdName.A;		
		m_levelList.Add(sdata);
		
		sdata = new sceneData();
		sdata.m_scene = LevelList.ScriptedEventLevels.Monsaic_p3;
		sdata.m_entryPoint = EntryPoint.IdName.M;		
		m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Paramonia_path1;
        sdata.m_entryPoint = EntryPoint.IdName.Z;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Paramonia_Elum01;
        sdata.m_entryPoint = EntryPoint.IdName.A;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Paramonia_path2;
        sdata.m_entryPoint = EntryPoint.IdName.A; 
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Paramonia_path3;
        sdata.m_entryPoint = EntryPoint.IdName.B;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Paramonia_Elum02;
        sdata.m_entryPoint = EntryPoint.IdName.A;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Paramonia_path4;
        sdata.m_entryPoint = EntryPoint.IdName.C;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.ParaTemple_Hub;
        sdata.m_entryPoint = EntryPoint.IdName.A;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.ParaTemple_Start;
        sdata.m_entryPoint = EntryPoint.IdName.E;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.ParaTemple_t1;
        sdata.m_entryPoint = EntryPoint.IdName.B;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.ParaTemple_t2;
        sdata.m_entryPoint = EntryPoint.IdName.C;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.ParaTemple_t3;
        sdata.m_entryPoint = EntryPoint.IdName.D;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.ParaTemple_t4;
        sdata.m_entryPoint = EntryPoint.IdName.E;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.ParaTemple_t5;
        sdata.m_entryPoint = EntryPoint.IdName.F;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.ParaTemple_t6;
        sdata.m_entryPoint = EntryPoint.IdName.G;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.ParaNest_Chase;
        sdata.m_entryPoint = EntryPoint.IdName.J;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.ParaNest_End;
        sdata.m_entryPoint = EntryPoint.IdName.A;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Scrabania_path1;
        sdata.m_entryPoint = EntryPoint.IdName.Z;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Scrabania_Elum01;
        sdata.m_entryPoint = EntryPoint.IdName.A;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Scrabania_path2;
        sdata.m_entryPoint = EntryPoint.IdName.A;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Scrabania_path3;
        sdata.m_entryPoint = EntryPoint.IdName.B;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Scrabania_Elum02;
        sdata.m_entryPoint = EntryPoint.IdName.A;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Scrabania_path4;
        sdata.m_entryPoint = EntryPoint.IdName.C;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.ScrabTemple_Hub;
        sdata.m_entryPoint = EntryPoint.IdName.C;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.ScrabTemple_Start;
        sdata.m_entryPoint = EntryPoint.IdName.D;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.ScrabTemple_t1;
        sdata.m_entryPoint = EntryPoint.IdName.D;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.ScrabTemple_t2;
        sdata.m_entryPoint = EntryPoint.IdName.E;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.ScrabTemple_t3;
        sdata.m_entryPoint = EntryPoint.IdName.F;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.ScrabTemple_t4;
        sdata.m_entryPoint = EntryPoint.IdName.G;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.ScrabTemple_t5;
        sdata.m_entryPoint = EntryPoint.IdName.H;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.ScrabTemple_t6;
        sdata.m_entryPoint = EntryPoint.IdName.I;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.ScrabTemple_t7;
        sdata.m_entryPoint = EntryPoint.IdName.J;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.ScrabTemple_t8;
        sdata.m_entryPoint = EntryPoint.IdName.M;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.ScrabNest_Chase;
        sdata.m_entryPoint = EntryPoint.IdName.P;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.ScrabNest_End;
        sdata.m_entryPoint = EntryPoint.IdName.T;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Zulag2_Hub;
        sdata.m_entryPoint = EntryPoint.IdName.B;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Zulag2_p1;
        sdata.m_entryPoint = EntryPoint.IdName.C;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Zulag2_p2;
        sdata.m_entryPoint = EntryPoint.IdName.D;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Zulag2_p3;
        sdata.m_entryPoint = EntryPoint.IdName.E;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Zulag3_Hub;
        sdata.m_entryPoint = EntryPoint.IdName.B;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Zulag3_p1;
        sdata.m_entryPoint = EntryPoint.IdName.C;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Zulag3_p2;
        sdata.m_entryPoint = EntryPoint.IdName.D;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Zulag3_p3;
        sdata.m_entryPoint = EntryPoint.IdName.E;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Zulag4_p1;
        sdata.m_entryPoint = EntryPoint.IdName.B;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Zulag4_p2;
        sdata.m_entryPoint = EntryPoint.IdName.C;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Zulag4_p3;
        sdata.m_entryPoint = EntryPoint.IdName.D;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Zulag4_p4;
        sdata.m_entryPoint = EntryPoint.IdName.E;
        m_levelList.Add(sdata);

        // From here the list also holds scenes whose names end in _s or _sN, each added once with
        // its own entry point.
        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Boardroom;
        sdata.m_entryPoint = EntryPoint.IdName.Z;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.FreeFireZone_s1;
        sdata.m_entryPoint = EntryPoint.IdName.A;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.FreeFireZone_s2;
        sdata.m_entryPoint = EntryPoint.IdName.E;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.FreeFireZone_s3;
        sdata.m_entryPoint = EntryPoint.IdName.F;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.FreeFireZone_s4;
        sdata.m_entryPoint = EntryPoint.IdName.J;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.ParaTemple_t5_s;
        sdata.m_entryPoint = EntryPoint.IdName.H;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.ScrabTemple_Start_s;
        sdata.m_entryPoint = EntryPoint.IdName.A;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.ScrabTemple_t7_s;
        sdata.m_entryPoint = EntryPoint.IdName.K;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.ScrabTemple_t8_s;
        sdata.m_entryPoint = EntryPoint.IdName.N;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Stockyards_s;
        sdata.m_entryPoint = EntryPoint.IdName.A;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Zulag1_p1_s1;
        sdata.m_entryPoint = EntryPoint.IdName.Z;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Zulag1_p1_s2;
        sdata.m_entryPoint = EntryPoint.IdName.Y;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Zulag1_p1_s3;
        sdata.m_entryPoint = EntryPoint.IdName.X;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Zulag1_p1_s4;
        sdata.m_entryPoint = EntryPoint.IdName.W;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Zulag1_p2_1_s;
        sdata.m_entryPoint = EntryPoint.IdName.Z;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Zulag1_p3_s;
        sdata.m_entryPoint = EntryPoint.IdName.C;
        m_levelList.Add(sdata);

        // Scenes from the start of the list are added again here with other entry points.
        // Zulag1_p1 comes first with A and here with B, and FreeFireZone first with X and here
        // with M, so one pass loads each of these twice.
        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Zulag1_p1;
        sdata.m_entryPoint = EntryPoint.IdName.B;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Zulag1_p2_1;
        sdata.m_entryPoint = EntryPoint.IdName.Q;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Zulag1_p2_2;
        sdata.m_entryPoint = EntryPoint.IdName.P;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Zulag1_p3;
        sdata.m_entryPoint = EntryPoint.IdName.Y;
        m_levelList.Add(sdata);

        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.FreeFireZone;
        sdata.m_entryPoint = EntryPoint.IdName.M;
        m_levelList.Add(sdata);

        // Last of the 77 entries. After it, with neither loop flag set, m_nextLevel reaches Count
        // and the test turns itself off.
        sdata = new sceneData();
        sdata.m_scene = LevelList.ScriptedEventLevels.Front_End;
        sdata.m_entryPoint = EntryPoint.IdName.A;
        m_levelList.Add(sdata);
    }

	void Update()
	{
		// This runs every frame before the m_bOn check, so player input stays ignored for as long
		// as this component updates, even while the test is off or finished.
		InputManager.IgnorePlayerInput = true;

        if ( m_bOn )
        {
            // Scaling by frame time keeps m_fDelayTime in seconds at any frame rate.
            m_fTimeout -= Time.deltaTime;

            // The timer is refilled to the full delay rather than having the overshoot carried
            // over. With a 30-second delay and a frame that ends 0.05 below zero, the next load
            // still waits 30 seconds from this frame.
            if( m_fTimeout <= 0.0f )
            {
                m_fTimeout = m_fDelayTime;
                ++m_loadCount;

                // Called on the App singleton before SwitchLevel at every load, so each load
                // follows a reset through NewGameResetSave(true).
                App.getInstance().NewGameResetSave(true);

                // The entry is read before the index is moved on below, so the scene OnGUI showed
                // as "next" is the one loaded here. The flags passed are fixed for every entry.
                App.getInstance().SwitchLevel(m_levelList[m_nextLevel].m_scene, m_levelList[m_nextLevel].m_entryPoint, false, true);
				App.getInstance ().TransitionFade ();

			    // When a single level is looped, the index stays put and the same entry is loaded
			    // at every timeout.
			    if ( m_bLoopSingleLevel == false )
				    ++m_nextLevel;

                // With m_StartLevel 1 and 77 entries, the 77th load moves the index to 77, which
                // meets this test. m_bLoop then sends it back to 0; otherwise m_bOn is cleared and
                // later Updates stop counting down.
                if( m_nextLevel >= m_levelList.Count )
                {
				    // Looping off, so turn off smoke test 
				  	if( m_bLoop == true )					
					    m_nextLevel = 0;
				    else
					    m_bOn = false;
                }
            }
        }
    }
	
	/// <summary>
	/// Unity can call this several times per frame, once for each GUI event. It only reads state
	/// and changes nothing but local strings.
	/// </summary>
	void OnGUI()
	{
        
        // Turning layout off lets Unity skip the layout pass for this script. This is fine because
        // the only drawing is a GUI.Box with a fixed Rect.
        useGUILayout = false;
        string scene = "off";
        string loop = "off";
		if (m_bOn)
        {
            scene = "on";
        }

        // When m_bLoop and m_bLoopSingleLevel are both set, the single-level check below runs
        // later and overwrites "all" with "single", matching Update, where the single-level loop
        // wins.
        if (m_bLoop)
            loop = "all";

	    if ( m_bLoopSingleLevel )
		    loop = "single";

        // Once the test has stopped past the last entry, m_nextLevel equals Count. This guard then
        // shows "end" instead of indexing out of range.
        string next = m_nextLevel < m_levelList.Count ? m_levelList[m_nextLevel].m_scene.ToString() : "end";

		// The position is shown one-based to match m_StartLevel, for example "next:Zulag1_p1 1/77"
		// at the start. "delay" is the remaining countdown m_fTimeout, not the configured
		// m_fDelayTime.
		GUI.Box(new Rect(10,10,500,30), "SmokeTest:" + scene + " next:" + next + " " + (m_nextLevel + 1) + "/" + m_levelList.Count + " loadCount:" + m_loadCount + " delay:" + m_fTimeout + " loop:" + loop);
    }
}
