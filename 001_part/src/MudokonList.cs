/*
 * Holds fixed tables of integer mudokon IDs grouped by area, and turns a chapter's IDs into a
 * rescue count, a whole-number percentage and a rank localisation key. The static lists are
 * bundled into per-chapter dictionaries. GetMudIDsForChapter flattens a chapter's dictionary into
 * one list, and MudsStatesForChapter asks App for the state of each ID.
 * CalculatePercentageMudsRescued turns those counts into a floored percentage, which
 * GetRescueStatusForPercentage and GetRescueStatusLocalisationKey map to a rank and a text key.
 * ValidateMudIds gathers the IDs of all nine dictionaries and tallies repeats and coverage of the
 * range 1 to 299. Every member is static, so all callers share the same tables.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Although this derives from MonoBehaviour, every member is static, so callers go through the
/// class name and never need a component instance.
/// </summary>
public class MudokonList : MonoBehaviour
{
    /// <summary>
    /// The _esc lists feed m_zulag1E and so the RuptureFarms chapter; each int is an ID passed to
    /// App's mudokon state lookups. Static fields initialise in textual order, so these lists must
    /// stay above the dictionaries: a dictionary placed before a list would store null for it and
    /// fail later in AddRange.
    /// </summary>
    static List<int> Z1_P1_ElectricGateA_esc = new List<int> { 9 };
    static List<int> Z1_P1_ElectricGateB_esc = new List<int> { 6 };
    static List<int> Z1_P1_Secrets_esc = new List<int> { 1, 2, 3, 100, 101, 102, 103, 104, 105, 4, 5, 106, 107, 108, 109, 110, 111, 112, 7, 8, 113, 114, 115, 116, 117, 118, 10, 119, 120, 121, 122, 123, 124, 125 };
    static List<int> Z1_P2_1_BarrelRoom_esc = new List<int> { 11, 126, 127, 128 };
    static List<int> Z1_P2_1_Packaging_esc = new List<int> { 12, 16 };
    static List<int> Z1_P2_1_Secrets_esc = new List<int> { 13, 14, 15, 129, 130, 131, 132, 133, 22 };
    static List<int> Z1_P2_2_Furnace_esc = new List<int> { 17, 19 };
    static List<int> Z1_P2_2_FurnaceEnd_esc = new List<int> { 298, 299 };
    static List<int> Z1_P2_2_Bulkhead_esc = new List<int> { 296, 297 };
    static List<int> Z1_P2_2_Grinders1_esc = new List<int> { 18 };
    static List<int> Z1_P2_2_Grinders2_esc = new List<int> { 20, 21, 23 };
    static List<int> Z1_P2_2_ZulagLock_esc = new List<int> { 24, 25 };
    static List<int> Z1_P3_Secrets_esc = new List<int> { 26, 27, 28, 134, 135, 136, 137 };


    /// <summary>
    /// The _rtn lists feed m_zulag1R, the RescueZulag1 chapter; together they hold 73 IDs, which is
    /// that chapter's total in MudsStatesForChapter.
    /// </summary>
    static List<int> Z1_P1_Start_rtn = new List<int> { 70, 71, 72, 202, 203, 204, 205, 207, 208 };
    static List<int> Z1_P1_ElectricGate_rtn = new List<int> { 64, 65, 201 };
    static List<int> Z1_P1_Lift_rtn = new List<int> { 199, 200 };
    static List<int> Z1_P1_Secrets_rtn = new List<int> { 73, 74, 226, 227, 228, 229, 230, 231, 68, 69, 222, 223, 66, 67, 215, 216, 217, 218, 219, 220, 62, 63, 209, 210, 211, 212, 213, 214 };
    static List<int> Z1_P2_1_BarrelRoom_rtn = new List<int> { 60, 61, 191, 192, 193, 194, 195 };
    static List<int> Z1_P2_1_Packaging_rtn = new List<int> { 55, 56, 187, 188, 189, 190 };
    static List<int> Z1_P2_1_Secrets_rtn = new List<int> { 57, 58, 59, 196, 197, 198 };
    static List<int> Z1_P2_2_Furnace_rtn = new List<int> { 53, 182, 183, 186 };
    static List<int> Z1_P2_2_Grinders1_rtn = new List<int> { 54 };
    static List<int> Z1_P2_2_Grinders2_rtn = new List<int> { 52 };
    static List<int> Z1_P2_2_ZulagLock_rtn = new List<int> { 51, 184, 185 };
    static List<int> Z1_P3_SideRoom_rtn = new List<int> { 50, 83, 206 };

    /// <summary>
    /// Z2 lists feed m_zulag2 and so the RescueZulag2 chapter.
    /// </summary>
    static List<int> Z2_Path1a = new List<int> { 75, 232 };
    static List<int> Z2_Path1b = new List<int> { 76, 233, 234, 235 };
    static List<int> Z2_Path1c = new List<int> { 77, 236, 237 };
    static List<int> Z2_Path1d = new List<int> { 78, 79, 238, 239, 240, 241 };
    static List<int> Z2_Path2 = new List<int> { 82, 242, 243, 244, 245, 246, 247, 248, 249 };
    static List<int> Z2_Path3 = new List<int> { 80, 81, 250, 251, 252 };


    /// <summary>
    /// Z3 lists feed m_zulag3 and so the RescueZulag3 chapter.
    /// </summary>
    static List<int> Z3_Path1a = new List<int> { 84, 253, 254 };
    static List<int> Z3_Path1b = new List<int> { 86, 87, 258, 259 };
    static List<int> Z3_Path1c = new List<int> { 255, 256 };
    static List<int> Z3_Path1d = new List<int> { 88, 89, 260, 261, 262 };
    static List<int> Z3_Path2 = new List<int> { 90, 266, 267, 268, 269 };
    static List<int> Z3_Path3aa = new List<int> { 91, 270, 271, 272, 273, 274 };
    static List<int> Z3_Path3ab = new List<int> { 275, 276, 277 };
    static List<int> Z3_Path3b = new List<int> { 92, 93, 278, 279, 280, 281, 282, 283 };

    /// <summary>
    /// Z4 lists feed m_zulag4 and so the RescueZulag4 chapter.
    /// </summary>
    static List<int> Z4_Path1 = new List<int> { 263, 264, 265 };
    static List<int> Z4_Path2a = new List<int> { 94, 284, 285, 287, 290 };
    static List<int> Z4_Path2b = new List<int> { 95, 286, 289 };
    static List<int> Z4_Path2c = new List<int> { 288 };
    static List<int> Z4_Path3a = new List<int> { 96, 291 };
    static List<int> Z4_Path3b = new List<int> { 97, 98, 292 };
    static List<int> Z4_Path4 = new List<int> { 293, 294, 295 };

    /// <summary>
    /// These lists are split across m_dctStockyardEscape, m_dctParamonianTemple and
    /// m_dctScrabanianTemple by their prefixes.
    /// </summary>
    static List<int> Stockyards = new List<int> { 29 };
    static List<int> Stockyards_S = new List<int> { 30, 31, 138, 139, 140 };
    static List<int> FreeFireZone_S1 = new List<int> { 32, 33, 141, 142, 143 };
    static List<int> FreeFireZone_S2 = new List<int> { 34, 35, 36, 37, 144, 145, 146, 147, 148, 149, 150, 151 };
    static List<int> FreeFireZone_S3 = new List<int> { 38, 152, 153 };
    static List<int> FreeFireZone_S4 = new List<int> { 39, 40, 154, 155, 156, 157, 158, 159, 160, 161, 162, 163, 164, 165, 166 };
    static List<int> ParaTemple_T5_S = new List<int> { 41, 42, 43, 167, 168, 169, 170, 171, 172 };
    static List<int> ScrabTemple_Start_S = new List<int> { 44, 45, 173, 174 };
    static List<int> ScrabTemple_T7_S = new List<int> { 46, 175, 176, 177, 178 };
    static List<int> ScrabTemple_T8_S = new List<int> { 47, 48, 49, 179, 180, 181 };

    // The Boardroom
    static List<int> Boardoom = new List<int> { 85, 99, 221, 224, 225, 257 };

    /// <summary>
    /// Keys repeat the field names and only Values are read in this class, so keys act as labels.
    /// They must be unique: a repeated key makes the collection initializer throw while the type
    /// initialises, and the class then can't be used at all.
    /// </summary>
    public static Dictionary<string, List<int>> m_dctStockyardEscape = new Dictionary<string, List<int>>()
    {
        { "Stockyards", Stockyards },
        { "Stockyards_S", Stockyards_S },
        { "FreeFireZone_S1", FreeFireZone_S1 },
        { "FreeFireZone_S2", FreeFireZone_S2 },
        { "FreeFireZone_S3", FreeFireZone_S3 },
        { "FreeFireZone_S4", FreeFireZone_S4 },
    };

    public static Dictionary<string, List<int>> m_dctParamonianTemple = new Dictionary<string, List<int>>()
    {
        { "ParaTemple_T5_S", ParaTemple_T5_S },
    };

    public static Dictionary<string, List<int>> m_dctScrabanianTemple = new Dictionary<string, List<int>>()
    {
        { "ScrabTemple_Start_S", ScrabTemple_Start_S },
        { "ScrabTemple_T7_S", ScrabTemple_T7_S },
        { "ScrabTemple_T8_S", ScrabTemple_T8_S },
    };

    public static Dictionary<string, List<int>> m_dctTheBoardoom = new Dictionary<string, List<int>>()
    {
        { "Boardoom", Boardoom },
    };

    /// <summary>
    /// Despite its name, this dictionary backs the RuptureFarms chapter, while m_zulag1R below
    /// backs RescueZulag1.
    /// </summary>
    public static Dictionary<string, List<int>> m_zulag1E = new Dictionary<string, List<int>>()
    {
        { "Z1_P1_ElectricGateA_esc", Z1_P1_ElectricGateA_esc },
        { "Z1_P1_ElectricGateB_esc", Z1_P1_ElectricGateB_esc },
        { "Z1_P1_Secrets_esc", Z1_P1_Secrets_esc },
        { "Z1_P2_1_BarrelRoom_esc", Z1_P2_1_BarrelRoom_esc },
        { "Z1_P2_1_Packaging_esc", Z1_P2_1_Packaging_esc },
        { "Z1_P2_1_Secrets_esc", Z1_P2_1_Secrets_esc },
        { "Z1_P2_2_Furnace_esc", Z1_P2_2_Furnace_esc },
        { "Z1_P2_2_FurnaceEnd_esc", Z1_P2_2_FurnaceEnd_esc },
        { "Z1_P2_2_Bulkhead_esc", Z1_P2_2_Bulkhead_esc },
        { "Z1_P2_2_Grinders1_esc", Z1_P2_2_Grinders1_esc },
        { "Z1_P2_2_Grinders2_esc", Z1_P2_2_Grinders2_esc },
        { "Z1_P2_2_ZulagLock_esc", Z1_P2_2_ZulagLock_esc },
        { "Z1_P3_Secrets_esc", Z1_P3_Secrets_esc },
    };

    /// <summary>
    /// Backs the RescueZulag1 chapter in GetMudIDsForChapter.
    /// </summary>
    public static Dictionary<string, List<int>> m_zulag1R = new Dictionary<string, List<int>>()
    {
        { "Z1_P1_Start_rtn", Z1_P1_Start_rtn },
        { "Z1_P1_ElectricGate_rtn", Z1_P1_ElectricGate_rtn },
        { "Z1_P1_Lift_rtn", Z1_P1_Lift_rtn },
        { "Z1_P1_Secrets_rtn", Z1_P1_Secrets_rtn },
        { "Z1_P2_1_BarrelRoom_rtn", Z1_P2_1_BarrelRoom_rtn },
        { "Z1_P2_1_Packaging_rtn", Z1_P2_1_Packaging_rtn },
        { "Z1_P2_1_Secrets_rtn", Z1_P2_1_Secrets_rtn },
        { "Z1_P2_2_Furnace_rtn", Z1_P2_2_Furnace_rtn },
        { "Z1_P2_2_Grinders1_rtn", Z1_P2_2_Grinders1_rtn },
        { "Z1_P2_2_Grinders2_rtn", Z1_P2_2_Grinders2_rtn },
        { "Z1_P2_2_ZulagLock_rtn", Z1_P2_2_ZulagLock_rtn },
        { "Z1_P3_SideRoom_rtn", Z1_P3_SideRoom_rtn },
    };

    public static Dictionary<string, List<int>> m_zulag2 = new Dictionary<string, List<int>>()
    {
        { "Z2_Path1a", Z2_Path1a },
        { "Z2_Path1b", Z2_Path1b },
        { "Z2_Path1c", Z2_Path1c },
        { "Z2_Path1d", Z2_Path1d },
        { "Z2_Path2", Z2_Path2 },
        { "Z2_Path3", Z2_Path3 },
    };


    public static Dictionary<string, List<int>> m_zulag3 = new Dictionary<string, List<int>>()
    {
        { "Z3_Path1a", Z3_Path1a },
        { "Z3_Path1b", Z3_Path1b },
        { "Z3_Path1c", Z3_Path1c },
        { "Z3_Path1d", Z3_Path1d },
        { "Z3_Path2", Z3_Path2 },
        { "Z3_Path3aa", Z3_Path3aa },
        { "Z3_Path3ab", Z3_Path3ab },
        { "Z3_Path3b", Z3_Path3b },
    };

    public static Dictionary<string, List<int>> m_zulag4 = new Dictionary<string, List<int>>()
    {
        { "Z4_Path1", Z4_Path1 },
        { "Z4_Path2a", Z4_Path2a },
        { "Z4_Path2b", Z4_Path2b },
        { "Z4_Path2c", Z4_Path2c },
        { "Z4_Path3a", Z4_Path3a },
        { "Z4_Path3b", Z4_Path3b },
        { "Z4_Path4", Z4_Path4 },
    };

    public enum zulagList
    {
        Zulag1,
        Zulag2,
        Zulag3,
        Zulag4,
    }

    public enum RescueStatus
    {
        /// <summary>
        /// Returned by GetRescueStatusForPercentage for any value outside 0 to 100, such as the -1
        /// given for an unlisted chapter.
        /// </summary>
        Invalid = 0,
        Traitor = 1, // (0%)
        Flunky = 2, // (1 - 24%)
        Slacker = 3, // (25 - 49%)
        Shepherd = 4, // (50% - 74%)
        Savior = 5, // (75% - 99%)
        Messiah = 6, // (100%)
    }


    /// <summary>
    /// Each listed chapter goes to the same calculation, which reads the global mudokon states. Any
    /// other enum value returns -1, which GetRescueStatusForPercentage maps to Invalid and the key
    /// lookup maps to player_rank_0.
    /// </summary>
    static public int GetMudsRescuedPercentageForChapter(LevelList.Chapters eChapter)
    {
        switch (eChapter) {
            case LevelList.Chapters.RuptureFarms:
                return CalculatePercentageMudsRescued(eChapter);

            case LevelList.Chapters.StockyardEscape:
                return CalculatePercentageMudsRescued(eChapter);

            case LevelList.Chapters.ParamonianTemple:
                return CalculatePercentageMudsRescued(eChapter);

            case LevelList.Chapters.ScrabanianTemple:
                return CalculatePercentageMudsRescued(eChapter);

            case LevelList.Chapters.RescueZulag1:
                return CalculatePercentageMudsRescued(eChapter);

            case LevelList.Chapters.RescueZulag2:
                return CalculatePercentageMudsRescued(eChapter);

            case LevelList.Chapters.RescueZulag3:
                return CalculatePercentageMudsRescued(eChapter);

            case LevelList.Chapters.RescueZulag4:
                return CalculatePercentageMudsRescued(eChapter);

            case LevelList.Chapters.TheBoardroom:
                return CalculatePercentageMudsRescued(eChapter);

            default:
                return -1;
        }
    }

    /// <summary>
    /// Uses the global state list, then floors the result. For example, 18 rescued of the 73
    /// RescueZulag1 IDs gives 24.66, floored to 24 (Flunky). Since values are never rounded up, 100
    /// comes only when every ID is rescued.
    /// </summary>
    static private int CalculatePercentageMudsRescued(LevelList.Chapters eChapter)
    {
        int nTotal = 0;
        int nRescued = 0;

        MudsStatesForChapter(eChapter, out nTotal, out nRescued, true);

        // Casting both counts to float first avoids integer division, which would yield 0 for any
        // partial rescue count.
        float fPercentageRescued = (float)nRescued / (float)nTotal * 100.0f;

        return Mathf.FloorToInt(fPercentageRescued);
    }

    /// <summary>
    /// nTotal is the number of IDs in the chapter's list and nRescued is the number whose state
    /// equals Rescued; any other state counts only toward the total. bGlobalMudList chooses between
    /// App's GetGlobalMudokonState and GetMudokonState. A chapter without a case in
    /// GetMudIDsForChapter gives an empty list, so both outputs are 0.
    /// </summary>
    static public void MudsStatesForChapter(LevelList.Chapters eChapter, out int nTotal, out int nRescued, bool bGlobalMudList)
    {
        List<int> lstMuds = GetMudIDsForChapter(eChapter);
        // An ID placed in two lists of the same chapter would be counted twice, both in the total
        // and, if rescued, in nRescued.
        nTotal = lstMuds.Count;
        nRescued = 0;

        for (int i = 0; i < nTotal; i++)
        {
            App.MudokonState eState;

            if (bGlobalMudList)
            {
                eState = App.getInstance().GetGlobalMudokonState(lstMuds[i]);
            }
            else
            {
                eState = App.getInstance().GetMudokonState(lstMuds[i]);
            }

            if (eState == App.MudokonState.Rescued)
            {
                nRescued++;
            }
        }
    }

    /// <summary>
    /// The key suffix is one less than the enum value, so Traitor maps to player_rank_0 and Messiah
    /// to player_rank_5. Invalid and any unlisted value fall to the default, giving the same key as
    /// Traitor.
    /// </summary>
    static public string GetRescueStatusLocalisationKey(RescueStatus eStatus)
    {
        switch (eStatus)
        {
            case RescueStatus.Traitor:
                return "player_rank_0";

            case RescueStatus.Flunky:
                return "player_rank_1";

            case RescueStatus.Slacker:
                return "player_rank_2";

            case RescueStatus.Shepherd:
                return "player_rank_3";

            case RescueStatus.Savior:
                return "player_rank_4";

            case RescueStatus.Messiah:
                return "player_rank_5";

            default:
                return "player_rank_0";
        }
    }

    /// <summary>
    /// The inclusive ranges cover 0 to 100 with no gaps: 24 gives Flunky and 25 gives Slacker.
    /// Negative values, such as the -1 for an unlisted chapter, and values above 100 return
    /// Invalid.
    /// </summary>
    static public RescueStatus GetRescueStatusForPercentage(int nPercentage)
    {
        if (nPercentage == 0)
        {
            return RescueStatus.Traitor;
        }
        if (1 <= nPercentage && nPercentage <= 24)
        {
            return RescueStatus.Flunky;
        }
        if (25 <= nPercentage && nPercentage <= 49)
        {
            return RescueStatus.Slacker;
        }
        if (50 <= nPercentage && nPercentage <= 74)
        {
            return RescueStatus.Shepherd;
        }
        if (75 <= nPercentage && nPercentage <= 99)
        {
            return RescueStatus.Savior;
        }
        if (nPercentage == 100)
        {
            return RescueStatus.Messiah;
        }

        return RescueStatus.Invalid;
    }

    /// <summary>
    /// Builds a fresh list on each call. AddRange copies the ints, so a caller that changes the
    /// result does not alter the static tables. Order follows the dictionary's enumeration of
    /// Values, then each list's own order. Chapters without a case return an empty list.
    /// </summary>
    static public List<int> GetMudIDsForChapter(LevelList.Chapters eChapter)
    {
        List<int> lstMudIDs = new List<int>();

        switch (eChapter) {
            case LevelList.Chapters.RuptureFarms:
                foreach (List<int> vList in m_zulag1E.Values)
                {
                    lstMudIDs.AddRange(vList);
                }
                break;

            case LevelList.Chapters.StockyardEscape:
                foreach (List<int> vList in m_dctStockyardEscape.Values)
                {
                    lstMudIDs.AddRange(vList);
                }
                break;

            case LevelList.Chapters.ParamonianTemple:
                foreach (List<int> vList in m_dctParamonianTemple.Values)
                {
                    lstMudIDs.AddRange(vList);
                }
                break;

            case LevelList.Chapters.ScrabanianTemple:
                foreach (List<int> vList in m_dctScrabanianTemple.Values)
                {
                    lstMudIDs.AddRange(vList);
                }
                break;

            case LevelList.Chapters.RescueZulag1:
                foreach (List<int> vList in m_zulag1R.Values)
                {
                    lstMudIDs.AddRange(vList);
                }
                break;

            case LevelList.Chapters.RescueZulag2:
                foreach (List<int> vList in m_zulag2.Values)
                {
                    lstMudIDs.AddRange(vList);
                }
                break;

            case LevelList.Chapters.RescueZulag3:
                foreach (List<int> vList in m_zulag3.Values)
                {
                    lstMudIDs.AddRange(vList);
                }
                break;

            case LevelList.Chapters.RescueZulag4:
                foreach (List<int> vList in m_zulag4.Values)
                {
                    lstMudIDs.AddRange(vList);
                }
                break;

            case LevelList.Chapters.TheBoardroom:
                foreach (List<int> vList in m_dctTheBoardoom.Values)
                {
                    lstMudIDs.AddRange(vList);
                }
                break;
        }
        return lstMudIDs;
    }


	// check id list for consistency
    static public void ValidateMudIds()
	{
		// Collects the same nine dictionaries that GetMudIDsForChapter switches between, so an ID
		// listed in two places appears twice here.
		List<int> idList = new List<int>();

        foreach (List<int> vList in m_zulag1E.Values)
        {
            idList.AddRange(vList);
        }

        foreach (List<int> vList in m_dctStockyardEscape.Values)
        {
            idList.AddRange(vList);
        }

        foreach (List<int> vList in m_dctParamonianTemple.Values)
        {
            idList.AddRange(vList);
        }

        foreach (List<int> vList in m_dctScrabanianTemple.Values)
        {
            idList.AddRange(vList);
        }

        foreach (List<int> vList in m_zulag1R.Values)
        {
            idList.AddRange(vList);
        }

        foreach (List<int> vList in m_zulag2.Values)
        {
            idList.AddRange(vList);
        }

        foreach (List<int> vList in m_zulag3.Values)
        {
            idList.AddRange(vList);
        }

        foreach (List<int> vList in m_zulag4.Values)
        {
            idList.AddRange(vList);
        }

        foreach (List<int> vList in m_dctTheBoardoom.Values)
        {
            idList.AddRange(vList);
        }

		// One slot per ID from 1 to 299; ID n is tracked in slot n - 1.
		bool[] checkList = new bool[299];
		for (int i=0; i < checkList.Length; i++) {
			checkList [i] = false;
		}

		// For each entry, the inner loop counts every equal entry in the whole list, including
		// itself. So x is 1 for an ID listed once and 2 or more for one listed in several places.
		// The work grows with the square of the list length.
		for (int i=0; i<idList.Count; i++) {
			int x = 0;
			for (int j=0; j<idList.Count; j++) {
				if( idList[i] == idList[j] )
				{
					x++;
				}
			}
			if( x > 1 )
			{
			}



			// IDs below 1 or above 299 are skipped before marking, which keeps the index idList[i]
			// - 1 within 0 to 298.
			if (idList [i] < 1 || idList [i] > 299) {
				continue;
			}


			checkList[ idList[i] -1 ] = true;

		}

		// After marking, a slot i still false means no list holds ID i + 1.
		for (int i=0; i < checkList.Length; i++) {
			if( !checkList[i]){
			}
		}

	}
}
