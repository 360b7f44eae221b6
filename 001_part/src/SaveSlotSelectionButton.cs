/*
 * A button for one save slot that shows the slot's summary, selects the slot on a short tap and
 * emails the save after a hold of more than ten seconds. UpdateData fills in or blanks the labels
 * and materials. OnPress and Update share the press time and the held flag, which tell a tap from
 * a long hold.
 */
using UnityEngine;

public class SaveSlotSelectionButton : MainMenuButton
{
    #region Inspector settings
    /// <summary>
    /// Slot index passed to the panel on selection, tap and email.
    /// </summary>
    public int m_nSlot;
    public SaveSlotSelectionPanel m_SaveSlotPanel;
    public JALVINOMenuLocalisation m_cDifficultyText;
    public UILabel m_cMudsRescuedText;
    public UILabel m_cTimeDateText;
    public UILabel m_cPlayTimeText;
    public JALVINOMenuLocalisation m_cRescueStatusText;
    public UITexture m_cImage;

    public Material m_matSlotMaterial;
    public Material m_matEmptySlotMaterial;
    public Renderer m_rendSlotRenderer;
    public Renderer m_rendSlotScreenshotRenderer;
    #endregion
    #region Local variables

    private UILabel[] m_acLabelsInChildren;

    private bool m_bHasData = false;
    private float mTimeDown;
    private bool mDown = false;

    /// <summary>
    /// Static, so one flag blocks tap selection on every slot button at once.
    /// </summary>
    public static bool m_bDisabled = false;

    #endregion
    #region monobehaviour functions
    public virtual void Awake()
    {
        base.Awake();
        // Each child label found here starts blank until UpdateData fills it.
        m_acLabelsInChildren = GetComponentsInChildren<UILabel>();

        for (int i = 0; i < m_acLabelsInChildren.Length; i++)
        {
            m_acLabelsInChildren[i].text = string.Empty;
        }
    }
    #endregion
    #region Public helper functions
    public void UpdateData(SaveSlotData.IndividualSaveSlotData cData)
    {
        // A null entry means an empty slot: the labels are hidden and the empty-slot material is
        // shown with no screenshot.
        if (cData != null)
        {
            m_bHasData = true;
            SetTextActive(true);
            m_cRescueStatusText.SetKey(MudokonList.GetRescueStatusLocalisationKey(cData.m_eRescueStatus));
            m_cMudsRescuedText.text = cData.m_strMudsRescuedPercentage;
            m_cPlayTimeText.text = Utilities.FloatToHHMM(cData.m_fTimePlayed);
            m_cDifficultyText.SetKey(App.getInstance().GetLocalisedDifficulty(cData.m_eDifficulty));
            m_cTimeDateText.text = cData.m_strTimeDateSaved;
            m_rendSlotRenderer.material = m_matSlotMaterial;

            m_rendSlotScreenshotRenderer.enabled = true;
            // The screenshot is the panel's material for the saved chapter.
            m_rendSlotScreenshotRenderer.material = m_SaveSlotPanel.GetMaterialForChapter(cData.m_eChapter);
        }
        else
        {
            m_bHasData = false;
            SetTextActive(false);
            m_rendSlotRenderer.material = m_matEmptySlotMaterial;
            m_rendSlotScreenshotRenderer.enabled = false;
        }
    }
    void SetTextActive(bool bActive)
    {
        // Shows or hides the objects of every label found in Awake.
        for (int i = 0; i < m_acLabelsInChildren.Length; i++)
        {
            m_acLabelsInChildren[i].gameObject.SetActive(bActive);
        }
    }

    #endregion
    #region Helper functions
    public override void OnSelect(bool selected)
    {
        // The panel's current slot follows selection; deselection leaves it unchanged.
        if(selected) m_SaveSlotPanel.m_nCurrentSlot = m_nSlot;

        base.OnSelect(selected);
    }
    #endregion
    #region LongTouch email functions


    public virtual void Update()
    {
        // After ten seconds held, the exit sound plays once as feedback. The held flag is cleared
        // so the sound does not repeat.
        if (mDown && Time.time - mTimeDown > 10)
        {
            AkSoundEngine.PostEvent("Play_fe_ui_exit", this.gameObject);
            mDown = false;
        }

    }
    protected override void OnPress(bool isDown)
    {
        mDown = isDown;
        // On release, a hold of more than ten seconds on a slot with data emails the save instead
        // of selecting it. For example, pressing at 5.0 and releasing at 16.0 gives 11 seconds, so
        // the email branch runs. A shorter release, or a long hold on an empty slot, selects the
        // slot unless selection is disabled.
        if(isDown)
        {
            mTimeDown= Time.time;
        }
        else if (Time.time - mTimeDown > 10 && m_bHasData)
        {
            App.SaveLoadSystem.EmailSaveSlot(m_nSlot);
        }
        else if (!m_bDisabled)
        {
            m_SaveSlotPanel.SelectSlot(m_nSlot);
           
        }
        // The base handling plays the enter sound on press down for active buttons.
        base.OnPress(isDown);
    }
    #endregion
}
