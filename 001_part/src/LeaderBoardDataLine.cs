/*
 * Unity component that fills four UILabels from one leaderboard row and can blank them again.
 */
using UnityEngine;

public class LeaderBoardDataLine : MonoBehaviour
{
    public UILabel m_cPlaceLabel;
    public UILabel m_cNameLabel;
    public UILabel m_cMudCountLabel;
    public UILabel m_cTimeLabel;

	public void SetText(LeaderBoardDataHandler.IndividualLeaderBoardDataLine cData)
    {
        m_cPlaceLabel.text = cData.m_nRank.ToString();
		m_cNameLabel.text = cData.m_strName;
        m_cMudCountLabel.text = cData.m_nMudCount.ToString();
        // The float time goes through Utilities.FloatToHHMMSS instead of being shown as raw text.
        m_cTimeLabel.text = Utilities.FloatToHHMMSS(cData.m_fTime);
    }

    public void ClearText()
    {
        m_cPlaceLabel.text = string.Empty;
		m_cNameLabel.text = string.Empty;
        m_cMudCountLabel.text = string.Empty;
        m_cTimeLabel.text = string.Empty;
    }
}
