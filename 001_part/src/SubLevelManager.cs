/*
 * After waiting for the end of the first frame, additively loads the scene pieces for one section
 * of the level that is currently loaded. Each section loads its own piece plus the shared pieces
 * joining it to its neighbours. For example, section 2 of level X loads X_p1_2, X_p2 and X_p2_3.
 */
using UnityEngine;
using System.Collections;

public class SubLevelManager
: MonoBehaviour
{

    public string m_level;
    public int m_section = 1;
    public EntryPoint.IdName m_initialEntryPoint = EntryPoint.IdName.Z;

    void Start()
    {
        // Any m_level set in the inspector is overwritten here.
        m_level = Application.loadedLevelName;
        StartCoroutine("startInSection");

    }

    IEnumerator startInSection()
    {
        yield return new WaitForEndOfFrame();

        //map entry ID to section if in Paramonia or Scrabania
        if (m_level == "Paramonia" || m_level == "Scrabania")
        {
            switch (m_initialEntryPoint)
            {
                case EntryPoint.IdName.Z:
                    m_section = 1;
                    break;
                case EntryPoint.IdName.A:
                    m_section = 2;
                    break;
                case EntryPoint.IdName.B:
                    m_section = 3;
                    break;
                case EntryPoint.IdName.C:
                    m_section = 4;
                    break;
                default:
                    break;
            }
        }

        switch (m_section)
        {
            case 1:
                {
                    Application.LoadLevelAdditive(m_level.ToString() + "_p1");
                    Application.LoadLevelAdditive(m_level.ToString() + "_p1_2");
                    break;
                }
            case 2:
                {
                    Application.LoadLevelAdditive(m_level.ToString() + "_p1_2");
                    Application.LoadLevelAdditive(m_level.ToString() + "_p2");
                    Application.LoadLevelAdditive(m_level.ToString() + "_p2_3");
                    break;
                }
            case 3:
                {
                    Application.LoadLevelAdditive(m_level.ToString() + "_p2_3");
                    Application.LoadLevelAdditive(m_level.ToString() + "_p3");
                    Application.LoadLevelAdditive(m_level.ToString() + "_p3_4");
                    break;
                }
            case 4:
                {
                    Application.LoadLevelAdditive(m_level.ToString() + "_p3_4");
                    Application.LoadLevelAdditive(m_level.ToString() + "_p4");
                    break;
                }
        }

    }

}
