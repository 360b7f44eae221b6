/*
 * Holds scene data for effects. Pair stores one serialized transform reference behind a property
 * and also runs in the editor. ParticleEventSettings turns two serialized parallel lists into a
 * dictionary from event name to particle data, using its own string hash.
 */
using System.Collections;
using System;
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
[Serializable]
public class Pair : MonoBehaviour {
    [SerializeField]
    private Transform m_cPairedTransform = null;
    public Transform PairedTransform {
        set {
            m_cPairedTransform = value;
        }

        get {
            return m_cPairedTransform;
        }
    }
}

public class ParticleEventSettings : MonoBehaviour {

    [SerializeField]
    public List<particleEventNames> m_keys = null;

    [SerializeField]
    public List<particleData> m_values = null;

    /// <summary>
    /// Keys are enum names; for example, particleEventNames.Abe_Jump is stored as "Abe_Jump".
    /// </summary>
    public Dictionary<string, particleData> m_fastParticleData = new Dictionary<string, particleData>(MyStringComparer.Instance);

    public enum particleEventNames {
	    Abe_Jump,
	    Abe_Land,
	    Abe_Skid,
	    Abe_Fallover,
	    Abe_Whistle_1,
	    Abe_whistle_2,
	    Abe_Chant,
	    Abe_Possess,
	    Abe_Shot,
	    Abe_DeathOrbs,
	    Elum_Jump,
	    Elum_Land,
	    Elum_Skid,
	    Elum_DeathOrbs,
	    Slave_Land,
	    Slave_Fallover,
	    Slave_Beat,
	    Slave_Shot,
	    Slave_DeathOrbs,
	    Native_Whistle_1,
	    Native_Whistle_2,
	    Native_Meditate,
	    Native_DeathOrbs,
	    Slig_Land,
	    Slig_Skid,
	    Slig_Fallover,
	    Slig_Shot,
	    Slig_DeathOrbs,
	    Slig_BS,
	    Slig_SmoBS,
	    Paramite_Jump,
	    Paramite_Land,
	    Paramite_Spit,
	    Paramite_WebSplurt,
	    Paramite_DeathOrbs,
	    Scrab_Jump,
	    Scrab_Land,
	    Scrab_Spit,
	    Scrab_Tenderize,
	    Scrab_DeathOrbs,
	    Slog_Land,
	    Slog_Skid,
	    Slog_Spit,
	    Slog_Shot,
	    Slog_DeathOrbs,
        Scrab_Charge,
        Slave_Clean_Left,
        Slave_Clean_Right,
        Slog_Scratch,

    };

    [Serializable]
    public class particleData {
        public List<GameObject> m_particles;
        public List<GameObject> m_bones;
        public bool m_affectedByMaterial;
        public bool m_onscreenonly = true;
    };

    private class MyStringComparer : IEqualityComparer<string>
    {
        public static readonly MyStringComparer Instance = new MyStringComparer();

        public bool Equals(string x, string y)
        {
            return (x == y);
        }

        /// <summary>
        /// Mixes each character in with an add, a shift and an xor; int arithmetic wraps on
        /// overflow, so long strings still yield a value.
        /// </summary>
        public int GetHashCode(string obj)
        {
            var hash = 0;

            for (var i = 0; i < obj.Length; i++)
            {
                hash += (int)obj[i];
                hash += (hash << 10);
                hash ^= (hash >> 6);
            }
            return hash;
        }
    }

    void Awake()  {
        m_fastParticleData.Clear();

        // Pairs entries by index up to the length of the shorter list, so extra keys or values are
        // ignored; a key listed twice makes Add throw.
        if (m_keys != null && m_values != null)
            for (int i = 0; i < m_keys.Count && i < m_values.Count; i++)
                m_fastParticleData.Add(m_keys[i].ToString(), m_values[i]);
    }
}
