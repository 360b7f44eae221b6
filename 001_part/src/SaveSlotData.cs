/*
 * Keeps the summary shown for each of three save slots, with null meaning the slot is empty. IO
 * reads or writes all three through IOStream in one fixed order, taking the direction from
 * IOStream.m_eIOMethod, so the same code defines the file layout both ways. Slots are filled from
 * the live App singleton or from a stored App.AppObjectState. EraseData clears a slot and then
 * persists or deletes the summary file, and RefreshSlots drops any slot whose own save file has
 * vanished. Slot numbers are 1 to 3; any other number is ignored or yields null.
 */
using UnityEngine;
using System;


public class SaveSlotData
{
    public class IndividualSaveSlotData
    {

        public MudokonList.RescueStatus m_eRescueStatus;

        /// <summary>
        /// Stored already formatted, so a rescue percentage of 42 is kept as the string "42%".
        /// </summary>
        public string m_strMudsRescuedPercentage;

        public float m_fTimePlayed;

        public App.DifficultyLevel m_eDifficulty;

        public string m_strTimeDateSaved;

        public LevelList.Chapters m_eChapter;
        /// <summary>
        /// Writes or reads the six fields in this order. Both directions share it, so changing the
        /// order or adding a field makes older files read into the wrong fields.
        /// </summary>
        public void IO()
        {
            IOStream.IOEnum<MudokonList.RescueStatus>(ref m_eRescueStatus);
            IOStream.IO(ref m_strMudsRescuedPercentage);
            IOStream.IO(ref m_fTimePlayed);
            IOStream.IOEnum<App.DifficultyLevel>(ref m_eDifficulty);
            IOStream.IO(ref m_strTimeDateSaved);
            IOStream.IOEnum<LevelList.Chapters>(ref m_eChapter);
        }
    }

    public IndividualSaveSlotData m_cSaveSlot1 = null;

    public IndividualSaveSlotData m_cSaveSlot2 = null;

    public IndividualSaveSlotData m_cSaveSlot3 = null;


    // Create a constructor for the class.
    public SaveSlotData()
    {
    }

    // I/O. 
    public void IO()
    {
        // Each slot is preceded by a presence flag: true means the slot is null and no fields
        // follow, false means its fields come next.
        bool bNull = false;
        if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
        {
            bNull = (m_cSaveSlot1 == null);
            IOStream.IO(ref bNull);
            if (!bNull)
            {
                m_cSaveSlot1.IO();
            }

            bNull = (m_cSaveSlot2 == null);
            IOStream.IO(ref bNull);
            if (!bNull)
            {
                m_cSaveSlot2.IO();
            }

            bNull = (m_cSaveSlot3 == null);
            IOStream.IO(ref bNull);
            if (!bNull)
            {
                m_cSaveSlot3.IO();
            }
        }
        else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
        {
            // Mirrors the write side: flag then fields for slot 1, then slot 2, then slot 3. A
            // fresh object is created before reading so that its IO has somewhere to store the
            // values.
            IOStream.IO(ref bNull);
            if (bNull)
            {
                m_cSaveSlot1 = null;
            }
            else
            {
                m_cSaveSlot1 = new IndividualSaveSlotData();
                m_cSaveSlot1.IO();
            }

            IOStream.IO(ref bNull);
            if (bNull)
            {
                m_cSaveSlot2 = null;
            }
            else
            {
                m_cSaveSlot2 = new IndividualSaveSlotData();
                m_cSaveSlot2.IO();
            }

            IOStream.IO(ref bNull);
            if (bNull)
            {
                m_cSaveSlot3 = null;
            }
            else
            {
                m_cSaveSlot3 = new IndividualSaveSlotData();
                m_cSaveSlot3.IO();
            }
        }
    }

    /// <summary>
    /// Returns null both for an empty slot and for a number outside 1 to 3, such as 0 or 4.
    /// </summary>
    public IndividualSaveSlotData GetSaveSlotData(int nSlot)
    {
        switch (nSlot)
        {
            case 1: return m_cSaveSlot1;
            case 2: return m_cSaveSlot2;
            case 3: return m_cSaveSlot3;
        }
        return null;
    }

    public void UpdateSlotData(int nSlot)
    {
        switch (nSlot)
        {
            case 1: DoUpdateSlot(ref m_cSaveSlot1); break;
            case 2: DoUpdateSlot(ref m_cSaveSlot2); break;
            case 3: DoUpdateSlot(ref m_cSaveSlot3); break;
        }
    }
    /// <summary>
    /// Taken by ref so the object created for an empty slot is stored back into the slot field
    /// rather than lost.
    /// </summary>
    private void DoUpdateSlot(ref IndividualSaveSlotData cSlotData)
    {
        if (cSlotData == null)
        {
            cSlotData = new IndividualSaveSlotData();
        }
        cSlotData.m_eRescueStatus = App.getInstance().m_eRescueStatus;
        cSlotData.m_strMudsRescuedPercentage = App.getInstance().m_nMudsRescuedPercentage.ToString() + "%";
        cSlotData.m_fTimePlayed = App.getInstance().TotalTime;
        cSlotData.m_eDifficulty = App.getInstance().m_eDifficultyLevel;
        // Uses local time, formatted as hours, minutes and seconds, then day, month and two-digit
        // year.
        cSlotData.m_strTimeDateSaved = System.DateTime.Now.ToString("HH:mm.ss - dd/MM/yy");
        cSlotData.m_eChapter = App.getInstance().m_eCurrentChapter;
    }

    public void UpdateSlotDataFromAppObjectState(int nSlot, App.AppObjectState state)
    {
        switch (nSlot)
        {
            case 1: DoUpdateSlotFromAppObjectState(ref m_cSaveSlot1, state); break;
            case 2: DoUpdateSlotFromAppObjectState(ref m_cSaveSlot2, state); break;
            case 3: DoUpdateSlotFromAppObjectState(ref m_cSaveSlot3, state); break;
        }
    }
    private void DoUpdateSlotFromAppObjectState(ref IndividualSaveSlotData cSlotData, App.AppObjectState state)
    {
        if (cSlotData == null)
        {
            cSlotData = new IndividualSaveSlotData();
        }
        cSlotData.m_eRescueStatus = state.m_eSavedRescueStatus;
        cSlotData.m_strMudsRescuedPercentage = state.m_nSavedMudsRescuedPercentage.ToString() + "%";
        cSlotData.m_fTimePlayed = state.TotalTime;
        cSlotData.m_eDifficulty = state.m_eDifficultyLevel;
        cSlotData.m_strTimeDateSaved = System.DateTime.Now.ToString("HH:mm.ss - dd/MM/yy");
        cSlotData.m_eChapter = state.m_eSavedCurrentChapter;
    }


    /// <summary>
    /// With bSave false only memory changes, and the caller must persist the result. When the erase
    /// leaves all three slots empty, the file is removed instead of being written out as three null
    /// flags.
    /// </summary>
    public void EraseData(int nSlot, bool bSave = true)
    {
        switch (nSlot)
        {
            case 1: DoEraseSlot(ref m_cSaveSlot1); break;
            case 2: DoEraseSlot(ref m_cSaveSlot2); break;
            case 3: DoEraseSlot(ref m_cSaveSlot3); break;
        }
        if (bSave)
        {
            if ((m_cSaveSlot1 == null) && (m_cSaveSlot2 == null) && (m_cSaveSlot3 == null))
            {
                App.getInstance().EraseSaveSlotDataFile();
            }
            else
            {
                App.SaveLoadSystem.SerializeSaveSlotData();
            }
        }
    }
    private void DoEraseSlot(ref IndividualSaveSlotData cSlotData)
    {
        cSlotData = null;
    }

    // Check if all slots are empty.
    public bool AllSlotsEmpty()
    {
        if ((m_cSaveSlot1 == null) && (m_cSaveSlot2 == null) && (m_cSaveSlot3 == null))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Clears any slot whose save file, named by GetSaveSlotFilename, no longer exists, so the
    /// summary does not show slots that cannot be loaded. The change is not written to disk here.
    /// </summary>
    public void RefreshSlots()
    {
        if ((m_cSaveSlot1 != null) && (!App.SaveLoadSystem.DoesFileExist(App.getInstance().GetSaveSlotFilename(1))))
        {
            m_cSaveSlot1 = null;
        }

        if ((m_cSaveSlot2 != null) && (!App.SaveLoadSystem.DoesFileExist(App.getInstance().GetSaveSlotFilename(2))))
        {
            m_cSaveSlot2 = null;
        }

        if ((m_cSaveSlot3 != null) && (!App.SaveLoadSystem.DoesFileExist(App.getInstance().GetSaveSlotFilename(3))))
        {
            m_cSaveSlot3 = null;
        }
    }
}
