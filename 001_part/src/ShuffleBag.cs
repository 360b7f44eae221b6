/*
 * Hands out integers in random order with no repeats within a round. Add fills the bag with copies
 * of an item. Next draws from a shrinking unread section at the front of the list, swapping each
 * drawn item to the back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShuffleBag : MonoBehaviour
{
    private List<int> m_lstData;
    private System.Random m_cRandom = new System.Random();
    private int m_nCurrentPosition = -1;
    private int m_nCurrentItem;
    private bool m_bShaken;

    /// <summary>
    /// Must run before Add or Next, which both use the list created here.
    /// </summary>
    public void Init(int nCapacity)
    {
        m_lstData = new List<int>(nCapacity);
    }

    public void Add(int nItem, int nAmount)
    {
        for (int nNumberOfItems = 0; nNumberOfItems < nAmount; nNumberOfItems++)
        {
            m_lstData.Add(nItem);
        }
        // Any Add starts a new round, and the next draw reshuffles the whole bag.
        m_nCurrentPosition = m_lstData.Count - 1;
        m_bShaken = false;
    }

    public int Next()
    {
        if (!m_bShaken)
        {
            this.Shake(10);
            m_bShaken = true;
        }

        // When one or no items are left, the item at index 0 is handed out and a new round begins;
        // index 0 is only reached here, since Random.Next is exclusive of its upper bound.
        if (m_nCurrentPosition < 1)
        {
            m_nCurrentPosition = m_lstData.Count - 1;
            m_nCurrentItem = m_lstData[0];
            return m_nCurrentItem;
        }

        // Random.Next(n) returns 0 to n-1, so an item swapped to the back is not drawn again this
        // round. With three items, the draws at positions 2 and 1 come from here, and index 0 then
        // ends the round.
        int item = m_cRandom.Next(m_nCurrentPosition);
        m_nCurrentItem = m_lstData[item];
        m_lstData[item] = m_lstData[m_nCurrentPosition];
        m_lstData[m_nCurrentPosition] = m_nCurrentItem;
        m_nCurrentPosition--;

        return m_nCurrentItem;
    }

    private void Shake(int nNumberOfShakes)
    {
        for (int i = 0; i < nNumberOfShakes; i++)
        {
            for (int x = 0; x < m_lstData.Count; x++)
            {
                // Range with int arguments excludes its upper bound, so pos lies between 0 and
                // Count-2.
                int pos = UnityEngine.Random.Range(0, m_lstData.Count - 1);
                int ItemAtX = m_lstData[x];
                m_lstData[x] = m_lstData[pos];
                m_lstData[pos] = ItemAtX;
            }
        }
    }
}
