/*
 * Builds a table, once per component, that pairs each chapter-select level with two entry-point
 * ids, and looks records up in it by level. Awake appends 81 hard-coded records to
 * m_chapterSelectList in a fixed order, making a new sceneData for each level and filling both of
 * its entry-point slots. getSceneData then scans that list from the front and returns the first
 * record whose level matches the request. The list is the only shared state. It is public, so any
 * caller holding this component can read or edit the records. A lookup made before Awake has run
 * finds none of the hard-coded records.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The component does no per-frame work. Its only runtime job is the single Awake pass that fills
/// the table, after which it only answers lookups through getSceneData or direct reads of the
/// public list.
/// </summary>
public class MainMenuChapterSelectList : MonoBehaviour
{
    /// <summary>
    /// A plain mutable record that holds one level and its pair of entry-point ids. It is a
    /// reference type, so the object getSceneData returns is the same one stored in the list, and
    /// any change made through it shows up in every later lookup for that level.
    /// </summary>
    public class sceneData
    {
        /// <summary>
        /// The level this record describes, and the key getSceneData compares with ==. No
        /// constructor sets it, so a record left unassigned carries the enum's default value and
        /// would match a request for that value.
        /// </summary>
        public LevelList.ScriptedEventLevels m_scene;
        /// <summary>
        /// The field initializer gives every sceneData its own two-slot array, so no two records
        /// share one. Only indices 0 and 1 exist; writing index 2 would throw
        /// IndexOutOfRangeException. Every record made in Awake sets both slots explicitly.
        /// </summary>
        public EntryPoint.IdName[] m_entryPoint = new EntryPoint.IdName[2]; //Start/Stop. Leave at None for default.
    }

    /// <summary>
    /// An ordered table of records. Order matters because getSceneData returns the earliest match.
    /// Awake appends without clearing, so any record already in the list stays ahead of the
    /// hard-coded ones and wins lookups for its level.
    /// </summary>
    public List<sceneData> m_chapterSelectList = new List<sceneData>();

    /// <summary>
    /// A linear search keyed on the level value that makes up to one comparison per record, which
    /// is 81 after Awake runs on an empty list. It returns the stored record itself or null when no
    /// record has that level, so callers must check for null before reading m_entryPoint.
    /// </summary>
    public sceneData getSceneData(LevelList.ScriptedEventLevels name)
    {
        // The scan starts at index 0, so the first record with a given level hides any later
        // duplicate. As written, Awake adds each level exactly once, so every hard-coded record
        // can be reached.
        foreach(sceneData data in m_chapterSelectList)
        {
            // Enum equality compares the underlying values. A request for the last-added level,
            // Alf_Bar, therefore passes all 80 earlier records before it matches.
            if (name == data.m_scene)
                return data;
        }

        // Reached when the list is empty, as before Awake, or when the requested level was never
        // added. A level missing from Awake's list, for example, always ends here with null.
        return null;
    }

    // Use this for initialization
    void Awake()
    {
        //Chapter Select Init

        //Zulag 1
        sceneData thisScene = new sceneData();
        // Each record follows the same steps: create a new object, set the level, set index 0, set
        // index 1, then Add. This first record and the one after it hold different ids in their
        // two slots, A and then B.
        thisScene.m_scene = LevelList.ScriptedEventLevels.PERFORMANCEZulag1_p1;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.A;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.B;
        // Add stores a reference, which is why every record below starts with a fresh new
        // sceneData. If thisScene were only refilled instead of recreated, all 81 entries would
        // point at one object holding the last values written, Alf_Bar with A and A.
        m_chapterSelectList.Add(thisScene);

        // Reassigning thisScene drops this method's handle to the previous record. The list still
        // references that record, so it stays alive and unchanged.
        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Zulag1_p1;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.A;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.B;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Zulag1_p2_1;
        // In this run, each record's index 0 equals the previous record's index 1. Zulag1_p1 ends
        // at B and this one starts at B. This one ends at Q and Zulag1_p2_2 starts at Q. That one
        // ends at P and Zulag1_p3 starts at P. Keep the match in mind when editing either end.
        thisScene.m_entryPoint[0] = EntryPoint.IdName.B;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.Q;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Zulag1_p2_2;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.Q;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.P;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Zulag1_p3;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.P;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.Y;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Stockyards;
        // Stockyards holds Y in both slots, matching Zulag1_p3's closing Y. From here on, most
        // records repeat one id in both slots.
        thisScene.m_entryPoint[0] = EntryPoint.IdName.Y;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.Y;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.FreeFireZone;
        // FreeFireZone starts at X, which does not match Stockyards' Y, so the chain of matching
        // ends stops here. Its index 1, M, does equal the M that Monsaic_p1 holds.
        thisScene.m_entryPoint[0] = EntryPoint.IdName.X;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.M;
        m_chapterSelectList.Add(thisScene);

        //Island 1
        thisScene = new sceneData();
        // Monsaic_p1 and Monsaic_p3 both hold M, M, while Monsaic_p2 between them holds A, A. The
        // table keys only on the level, so the same id may repeat across records without any clash
        // here.
        thisScene.m_scene = LevelList.ScriptedEventLevels.Monsaic_p1;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.M;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.M;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Monsaic_p2;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.A;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.A;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Monsaic_p3;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.M;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.M;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        // The Paramonia path and Elum records follow one pattern: path1 holds Z, both Elum records
        // hold A, and path2, path3 and path4 hold A, B and C.
        thisScene.m_scene = LevelList.ScriptedEventLevels.Paramonia_path1;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.Z;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.Z;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Paramonia_Elum01;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.A;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.A;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Paramonia_path2;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.A;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.A;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Paramonia_path3;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.B;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.B;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Paramonia_Elum02;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.A;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.A;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Paramonia_path4;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.C;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.C;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.ParaTemple_Hub;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.A;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.A;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        // From ParaTemple_Start through ParaTemple_t6 the ids run E, B, C, D, E, F, G, so
        // ParaTemple_Start and ParaTemple_t4 both hold E, E. ParaTemple_Hub before them holds A.
        thisScene.m_scene = LevelList.ScriptedEventLevels.ParaTemple_Start;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.E;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.E;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.ParaTemple_t1;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.B;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.B;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.ParaTemple_t2;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.C;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.C;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.ParaTemple_t3;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.D;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.D;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.ParaTemple_t4;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.E;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.E;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.ParaTemple_t5;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.F;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.F;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.ParaTemple_t6;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.G;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.G;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        // ParaNest_Chase holds J in both slots, the id after ParaTemple_t6's G in this sequence,
        // and ParaNest_End drops back to A.
        thisScene.m_scene = LevelList.ScriptedEventLevels.ParaNest_Chase;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.J;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.J;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.ParaNest_End;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.A;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.A;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        // The Scrabania block uses the same letters as the Paramonia block: Z for path1, A for
        // both Elum records and path2, B for path3 and C for path4.
        thisScene.m_scene = LevelList.ScriptedEventLevels.Scrabania_path1;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.Z;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.Z;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Scrabania_Elum01;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.A;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.A;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Scrabania_path2;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.A;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.A;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Scrabania_path3;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.B;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.B;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Scrabania_Elum02;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.A;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.A;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Scrabania_path4;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.C;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.C;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        // ScrabTemple_Hub through ScrabTemple_t7 run C, D, D, E, F, G, H, I, J, with Start and t1
        // both on D. t8 then holds M, and the two ScrabNest records hold P and T.
        thisScene.m_scene = LevelList.ScriptedEventLevels.ScrabTemple_Hub;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.C;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.C;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.ScrabTemple_Start;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.D;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.D;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.ScrabTemple_t1;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.D;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.D;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.ScrabTemple_t2;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.E;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.E;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.ScrabTemple_t3;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.F;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.F;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.ScrabTemple_t4;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.G;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.G;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.ScrabTemple_t5;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.H;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.H;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.ScrabTemple_t6;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.I;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.I;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.ScrabTemple_t7;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.J;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.J;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.ScrabTemple_t8;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.M;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.M;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.ScrabNest_Chase;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.P;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.P;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.ScrabNest_End;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.T;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.T;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        // Zulag2 and Zulag3 each go Hub on B, then p1, p2 and p3 on C, D and E. Zulag4 has no Hub
        // record and runs p1 to p4 on B through E.
        thisScene.m_scene = LevelList.ScriptedEventLevels.Zulag2_Hub;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.B;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.B;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Zulag2_p1;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.C;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.C;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Zulag2_p2;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.D;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.D;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Zulag2_p3;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.E;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.E;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Zulag3_Hub;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.B;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.B;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Zulag3_p1;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.C;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.C;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Zulag3_p2;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.D;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.D;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Zulag3_p3;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.E;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.E;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Zulag4_p1;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.B;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.B;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Zulag4_p2;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.C;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.C;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Zulag4_p3;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.D;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.D;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Zulag4_p4;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.E;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.E;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        // Boardroom holds Z in both slots, the same id used by the first Paramonia and Scrabania
        // path records.
        thisScene.m_scene = LevelList.ScriptedEventLevels.Boardroom;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.Z;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.Z;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        // FreeFireZone_s1 to FreeFireZone_s4 hold A, E, F and J, none of which equal
        // FreeFireZone's X, M. Each is its own level value, so getSceneData finds each one
        // independently of FreeFireZone.
        thisScene.m_scene = LevelList.ScriptedEventLevels.FreeFireZone_s1;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.A;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.A;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.FreeFireZone_s2;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.E;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.E;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.FreeFireZone_s3;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.F;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.F;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.FreeFireZone_s4;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.J;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.J;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        // ParaTemple_t5_s holds H, H, while ParaTemple_t5 holds F, F. They are separate enum
        // values, so a lookup for one never returns the other, and editing one leaves the other
        // untouched.
        thisScene.m_scene = LevelList.ScriptedEventLevels.ParaTemple_t5_s;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.H;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.H;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        // ScrabTemple_Start_s holds A, A, unlike ScrabTemple_Start's D, D. The two records after
        // it, ScrabTemple_t7_s and ScrabTemple_t8_s, hold K and N.
        thisScene.m_scene = LevelList.ScriptedEventLevels.ScrabTemple_Start_s;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.A;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.A;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.ScrabTemple_t7_s;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.K;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.K;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.ScrabTemple_t8_s;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.N;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.N;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Stockyards_s;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.A;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.A;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        // Zulag1_p1_s1 through Zulag1_p1_s4 count down Z, Y, X, W, each repeated in both slots,
        // and none equals Zulag1_p1's A, B.
        thisScene.m_scene = LevelList.ScriptedEventLevels.Zulag1_p1_s1;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.Z;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.Z;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Zulag1_p1_s2;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.Y;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.Y;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Zulag1_p1_s3;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.X;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.X;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Zulag1_p1_s4;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.W;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.W;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        // Zulag1_p2_1_s holds Z, Z and Zulag1_p3_s holds C, C. Neither shares ids with Zulag1_p2_1
        // or Zulag1_p3, each of which holds two different ids.
        thisScene.m_scene = LevelList.ScriptedEventLevels.Zulag1_p2_1_s;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.Z;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.Z;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Zulag1_p3_s;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.C;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.C;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        // Sandbox holds A in both slots and sits between the suffixed records above and the Alf
        // records below. Only its list position, not any grouping, affects lookups.
        thisScene.m_scene = LevelList.ScriptedEventLevels.Sandbox;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.A;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.A;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        // Among the Alf records, Alf_Start, Alf_Hub_p2, Alf_Hub_p3, Alf_Pens and Alf_Security hold
        // A then B, Alf_Hub holds A then F, and Alf_Hub_p1 and Alf_Bar repeat A.
        thisScene.m_scene = LevelList.ScriptedEventLevels.Alf_Start;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.A;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.B;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Alf_Hub;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.A;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.F;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Alf_Hub_p1;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.A;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.A;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Alf_Hub_p2;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.A;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.B;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Alf_Hub_p3;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.A;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.B;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Alf_Pens;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.A;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.B;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        thisScene.m_scene = LevelList.ScriptedEventLevels.Alf_Security;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.A;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.B;
        m_chapterSelectList.Add(thisScene);

        thisScene = new sceneData();
        // Alf_Bar is the last record added, at index 80 when the list started empty. A level
        // appended after it is found only after the scan has passed every earlier record.
        thisScene.m_scene = LevelList.ScriptedEventLevels.Alf_Bar;
        thisScene.m_entryPoint[0] = EntryPoint.IdName.A;
        thisScene.m_entryPoint[1] = EntryPoint.IdName.A;
        // After this Add, Awake returns and the table stays as built unless other code edits the
        // public list. A second call to Awake on the same instance, which Unity does not make on
        // its own, would append a second set of records that getSceneData could never reach.
        m_chapterSelectList.Add(thisScene);
    }
}
