/*
 * Maps each story chapter to the scenes played in it, and answers the reverse question of which
 * chapter a given scene belongs to. The static constructor fills m_dictScenesPerChapter once,
 * before any member of the class is first used, and GetLevelChapter only reads it after that.
 * Several scenes sit in more than one chapter's list, so the lookup collects every matching
 * chapter and breaks ties with flags held on the App singleton. Monsaic_p3 follows the current
 * chapter, and the scenes shared by RuptureFarms/RescueZulag1 or StockyardEscape/FreeFireZone
 * follow m_bReturnToZulag. A scene in no list, or in a combination not handled, resolves to None.
 */
using UnityEngine;
using System.Collections.Generic;

/* The chapters and the scenes that belong to each of them.
 */
//Also define our levels.
public static class LevelList
{
    /// <summary>
    /// Keyed by chapter, and each value lists the scenes of that chapter. GetLevelChapter reads
    /// only membership, so the order inside a list has no effect on lookups. The field and its
    /// lists are public and mutable, so anything added or removed at runtime changes the chapters
    /// GetLevelChapter reports.
    /// </summary>
    public static Dictionary<Chapters, List<ScriptedEventLevels>> m_dictScenesPerChapter;
    /// <summary>
    /// None has no entry in the dictionary and is what GetLevelChapter returns when a scene cannot
    /// be placed. FreeFireZone is both a chapter here and a scene value of ScriptedEventLevels; the
    /// two enums are separate types, so the matching names do not link them.
    /// </summary>
    public enum Chapters { None, RuptureFarms, StockyardEscape, MonsaicLines, Paramonia, ParamonianTemple, ParamonianNests, Scrabania, ScrabanianTemple, ScrabanianNests, FreeFireZone,
        RescueZulag1, RescueZulag2, RescueZulag3, RescueZulag4, TheBoardroom, Alf
    }

    /// <summary>
    /// Scene identifiers used as the dictionary's list items. Not every value appears in a chapter
    /// list: the _Return scenes, JumpTest, Sandbox, Front_End, Reload, Unknown, Paramonia,
    /// PERFORMANCEZulag1_p1 and the NotUsed_ values are absent, so GetLevelChapter returns None for
    /// them. A new scene must be added to a chapter's list in the static constructor before it can
    /// resolve to a chapter.
    /// </summary>
    public enum ScriptedEventLevels { Zulag1_p1, Zulag1_p2_1, Zulag1_p2_2, Zulag1_p3, Stockyards, FreeFireZone, Monsaic_p1, Monsaic_p2, Monsaic_p3, Paramonia_path1, Paramonia_path2, Paramonia_path3, Paramonia_path4, ParaTemple_Start, ParaTemple_Hub, ParaTemple_t1, ParaTemple_t2, ParaTemple_t3, ParaTemple_t4, ParaTemple_t5, ParaTemple_t6, ParaNest_Chase, ParaNest_End,
                                      Scrabania_path1, Scrabania_path2, Scrabania_path3, Scrabania_path4, ScrabTemple_Start, ScrabTemple_Hub, ScrabTemple_t1, ScrabTemple_t2, ScrabTemple_t3, ScrabTemple_t4, ScrabTemple_t5, ScrabTemple_t6, ScrabTemple_t7, ScrabTemple_t8, ScrabNest_Chase, ScrabNest_End,
                                      Zulag2_Hub, Zulag2_p1, Zulag2_p2, Zulag2_p3, 
                                      Zulag3_Hub, Zulag3_p1, Zulag3_p2, Zulag3_p3,
                                      Zulag4_p1, Zulag4_p2, Zulag4_p3, Zulag4_p4, NotUsed_Zulag4_p5,
                                      Boardroom, Train_1_2, Train_2_3, Train_3_4, Zulag1_p1_s1, Zulag1_p1_s2, Zulag1_p1_s3, 
                                      Zulag1_p1_s4, Zulag1_p2_1_s, Zulag1_p3_s, Stockyards_s, FreeFireZone_s1, FreeFireZone_s2, FreeFireZone_s3, FreeFireZone_s4, ParaTemple_t5_s, ScrabTemple_Start_s, ScrabTemple_t7_s,
                                      ScrabTemple_t8_s, Paramonia, NotUsed_Paramonia_p1_2, NotUsed_Paramonia_p2_3, NotUsed_Paramonia_p3_4, NotUsed_Paramonia_Background, Paramonia_Elum01, Paramonia_Elum02, Scrabania_Elum01, Scrabania_Elum02, JumpTest, Sandbox,
                                      PERFORMANCEZulag1_p1, Unknown, Reload, Front_End, Zulag1_p1_Return, Zulag1_p2_1_Return, Zulag1_p2_2_Return, Zulag1_p3_Return, FreeFireZone_Return, Train_1_2_Return, Alf_Start, Alf_Hub, Alf_Hub_p1, Alf_Hub_p2, Alf_Hub_p3, Alf_Pens, Alf_Security, Alf_Bar, Zulag3_p3b}
;
    /// <summary>
    /// Runs once, before the first access to any static member, so GetLevelChapter always sees the
    /// filled dictionary. If the initializer threw, for example because a chapter key were listed
    /// twice, the collection initializer's Add would fail and every later use of LevelList would
    /// throw a TypeInitializationException.
    /// </summary>
    static LevelList()
    {
        // Sixteen chapter keys are added, every Chapters value except None. GetLevelChapter's
        // tie-breaking exists for the overlaps between these lists. Monsaic_p3 is in MonsaicLines,
        // ParamonianNests and ScrabanianNests. FreeFireZone is in StockyardEscape and the
        // FreeFireZone chapter. The Zulag1 scenes are shared by RuptureFarms and RescueZulag1,
        // except Zulag1_p3_s, which only RuptureFarms lists, so it resolves there whatever
        // m_bReturnToZulag holds.
        m_dictScenesPerChapter = new Dictionary<Chapters, List<ScriptedEventLevels>>
                                     {
                                         {
                                             Chapters.RuptureFarms, new List<ScriptedEventLevels>
                                                                       {
                                                                           ScriptedEventLevels.Zulag1_p1, ScriptedEventLevels.Zulag1_p2_1, ScriptedEventLevels.Zulag1_p2_2,
                                                                           ScriptedEventLevels.Zulag1_p3, ScriptedEventLevels.Train_1_2, ScriptedEventLevels.Zulag1_p1_s1, ScriptedEventLevels.Zulag1_p1_s2,
                                                                           ScriptedEventLevels.Zulag1_p1_s3,
                                                                           ScriptedEventLevels.Zulag1_p1_s4, ScriptedEventLevels.Zulag1_p2_1_s, ScriptedEventLevels.Zulag1_p3_s
                                                                       }
                                             },
                                         {
                                             Chapters.StockyardEscape, new List<ScriptedEventLevels>
                                                                       {
                                                                           ScriptedEventLevels.Stockyards, ScriptedEventLevels.FreeFireZone, ScriptedEventLevels.Stockyards_s, 
                                                                           ScriptedEventLevels.FreeFireZone_s1, ScriptedEventLevels.FreeFireZone_s2, ScriptedEventLevels.FreeFireZone_s3,
                                                                           ScriptedEventLevels.FreeFireZone_s4
                                                                       }
                                             },
                                         {
                                             Chapters.MonsaicLines, new List<ScriptedEventLevels>
                                                                       {
                                                                           ScriptedEventLevels.Monsaic_p1, ScriptedEventLevels.Monsaic_p2, ScriptedEventLevels.Monsaic_p3
                                                                       }
                                             },
                                         {
                                             Chapters.Paramonia, new List<ScriptedEventLevels>
                                                                       {
                                                                           ScriptedEventLevels.Paramonia_path1, ScriptedEventLevels.Paramonia_Elum01,
                                                                           ScriptedEventLevels.Paramonia_path2, ScriptedEventLevels.Paramonia_path3,
                                                                           ScriptedEventLevels.Paramonia_Elum02, ScriptedEventLevels.Paramonia_path4
                                                                       }
                                             },
                                         {
                                             Chapters.ParamonianTemple, new List<ScriptedEventLevels>
                                                                       {
                                                                           ScriptedEventLevels.ParaTemple_Start, ScriptedEventLevels.ParaTemple_Hub, ScriptedEventLevels.ParaTemple_t1, ScriptedEventLevels.ParaTemple_t2, ScriptedEventLevels.ParaTemple_t3,
                                                                           ScriptedEventLevels.ParaTemple_t4, ScriptedEventLevels.ParaTemple_t5,ScriptedEventLevels.ParaTemple_t6, ScriptedEventLevels.ParaTemple_t5_s
                                                                       }
                                             },
                                         { 
                                             Chapters.ParamonianNests, new List<ScriptedEventLevels>
                                                                       {
                                                                           ScriptedEventLevels.ParaNest_Chase, ScriptedEventLevels.ParaNest_End, ScriptedEventLevels.Monsaic_p3
                                                                       }
                                             },
                                         {
                                            Chapters.Scrabania, new List<ScriptedEventLevels>
                                                                       {
                                                                           ScriptedEventLevels.Scrabania_path1, ScriptedEventLevels.Scrabania_Elum01,
                                                                           ScriptedEventLevels.Scrabania_path2, ScriptedEventLevels.Scrabania_path3,
                                                                           ScriptedEventLevels.Scrabania_Elum02, ScriptedEventLevels.Scrabania_path4
                                                                       }
                                             },
                                         {
                                             Chapters.ScrabanianTemple, new List<ScriptedEventLevels>
                                                                       {
                                                                           ScriptedEventLevels.ScrabTemple_Start, ScriptedEventLevels.ScrabTemple_Hub, ScriptedEventLevels.ScrabTemple_t1, ScriptedEventLevels.ScrabTemple_t2, ScriptedEventLevels.ScrabTemple_t3,
                                                                           ScriptedEventLevels.ScrabTemple_t4, ScriptedEventLevels.ScrabTemple_t5,ScriptedEventLevels.ScrabTemple_t6, ScriptedEventLevels.ScrabTemple_t7, ScriptedEventLevels.ScrabTemple_t8, ScriptedEventLevels.ScrabTemple_Start_s,
                                                                           ScriptedEventLevels.ScrabTemple_t7_s, ScriptedEventLevels.ScrabTemple_t8_s
                                                                       }
                                             },
                                         { 
                                             Chapters.ScrabanianNests, new List<ScriptedEventLevels>
                                                                       {
                                                                           ScriptedEventLevels.ScrabNest_Chase, ScriptedEventLevels.ScrabNest_End, ScriptedEventLevels.Monsaic_p3
                                                                       }
                                             },
                                         { 
                                             Chapters.FreeFireZone, new List<ScriptedEventLevels>
                                                                       {
                                                                           ScriptedEventLevels.FreeFireZone
                                                                       }
                                             },
                                         {
                                             Chapters.RescueZulag1, new List<ScriptedEventLevels>
                                                                       {
                                                                           ScriptedEventLevels.Zulag1_p3, ScriptedEventLevels.Zulag1_p2_2, ScriptedEventLevels.Zulag1_p2_1, ScriptedEventLevels.Zulag1_p1, ScriptedEventLevels.Train_1_2,
                                                                           ScriptedEventLevels.Zulag1_p2_1_s, ScriptedEventLevels.Zulag1_p1_s1, ScriptedEventLevels.Zulag1_p1_s2, ScriptedEventLevels.Zulag1_p1_s3, ScriptedEventLevels.Zulag1_p1_s4
                                                                       }
                                             },
                                         {
                                             Chapters.RescueZulag2, new List<ScriptedEventLevels>
                                                                       {
                                                                           ScriptedEventLevels.Zulag2_Hub, ScriptedEventLevels.Zulag2_p1, ScriptedEventLevels.Zulag2_p2, ScriptedEventLevels.Zulag2_p3, ScriptedEventLevels.Train_2_3
                                                                       }
                                             },
                                         {
                                             Chapters.RescueZulag3, new List<ScriptedEventLevels>
                                                                       {
                                                                           ScriptedEventLevels.Zulag3_Hub, ScriptedEventLevels.Zulag3_p1, ScriptedEventLevels.Zulag3_p2, ScriptedEventLevels.Zulag3_p3, ScriptedEventLevels.Zulag3_p3b, ScriptedEventLevels.Train_3_4
                                                                       }
                                             },
                                         {
                                             Chapters.RescueZulag4, new List<ScriptedEventLevels>
                                                                       {
                                                                           ScriptedEventLevels.Zulag4_p1, ScriptedEventLevels.Zulag4_p2, ScriptedEventLevels.Zulag4_p3,
                                                                           ScriptedEventLevels.Zulag4_p4
                                                                       }
                                             },
                                         {
                                             Chapters.TheBoardroom, new List<ScriptedEventLevels>
                                                                       {
                                                                           ScriptedEventLevels.Boardroom
                                                                       }
                                             },
                                         {
                                             Chapters.Alf, new List<ScriptedEventLevels>
                                                                       {
                                                                           ScriptedEventLevels.Alf_Start, ScriptedEventLevels.Alf_Hub, ScriptedEventLevels.Alf_Hub_p1, ScriptedEventLevels.Alf_Hub_p2, ScriptedEventLevels.Alf_Hub_p3, ScriptedEventLevels.Alf_Pens, ScriptedEventLevels.Alf_Security, ScriptedEventLevels.Alf_Bar
                                                                       }
                                             }
                                     };


    }

    /// <summary>
    /// Returns the chapter a scene belongs to, reading App state only for Monsaic_p3 and for scenes
    /// listed under two chapters. Each call walks every chapter list with a linear Contains, so the
    /// cost grows with the total number of listed scenes.
    /// </summary>
    public static Chapters GetLevelChapter(ScriptedEventLevels eLevel)
    {
        // Monsaic_p3 belongs to several chapters, so the current chapter is used.
        if (eLevel == ScriptedEventLevels.Monsaic_p3)
        {
            // Returned before the search because Monsaic_p3 matches three chapters, a count
            // neither pair rule below covers; without this branch it would fall through to None.
            // The result is whatever chapter the App currently holds, even one whose list lacks
            // Monsaic_p3.
            return App.getInstance().m_eCurrentChapter;
        }
        else
        {
            // Gathers every chapter whose list holds the scene, and the count then picks the rule.
            // One match is returned as is, two matches go through the pair checks, and zero
            // matches end at None.
            List<Chapters> lstChapters = new List<Chapters>();
            foreach (KeyValuePair<Chapters, List<ScriptedEventLevels>> kvp in m_dictScenesPerChapter)
            {
                // The value is the chapter's list, so List.Contains compares the enum values one
                // by one.
                if (kvp.Value.Contains(eLevel))
                    lstChapters.Add(kvp.Key);
            }
            // Example: Paramonia_Elum01 is listed only under Paramonia, so the count is 1 and
            // Paramonia is returned without touching App state.
            if (lstChapters.Count == 1)
            {
                return lstChapters[0];
            }
            else if (lstChapters.Contains(Chapters.RuptureFarms) && lstChapters.Contains(Chapters.RescueZulag1))
            {
                // Example: Zulag1_p2_1 matches RuptureFarms and RescueZulag1. With
                // m_bReturnToZulag set the scene counts as part of the rescue chapter, otherwise
                // as part of RuptureFarms. The check only needs both keys present, so a third
                // overlapping chapter added later would still be decided here.
                if (App.getInstance().m_bReturnToZulag)
                {
                    return Chapters.RescueZulag1;
                }
                else
                {
                    return Chapters.RuptureFarms;
                }
            }
            else if (lstChapters.Contains(Chapters.StockyardEscape) && lstChapters.Contains(Chapters.FreeFireZone))
            {
                // FreeFireZone matches StockyardEscape and the FreeFireZone chapter. The same App
                // flag picks the FreeFireZone chapter when set and StockyardEscape when clear.
                if (App.getInstance().m_bReturnToZulag)
                {
                    return Chapters.FreeFireZone;
                }
                else
                {
                    return Chapters.StockyardEscape;
                }
            }
        }

        // Reached for scenes in no chapter list, such as Zulag1_p1_Return or Front_End, and for
        // any multi-chapter match the pair rules above do not cover. Callers receive None rather
        // than an exception, so they must handle it themselves.
        return Chapters.None;
    }

}
