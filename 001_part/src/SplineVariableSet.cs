using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Camera and lighting values keyed along a spline by distance from its start. A value between two
/// keys of the same name is blended between them; before the first key or after the last, that
/// key holds. GetValue returns false, leaving the value alone, when the set has no key of that name.
/// </summary>
public class SplineVariableSet : MonoBehaviour
{
	public enum Name
	{
		LookAt,
		LookAtSplinePosition,
		FOV,
		FogColor,
		FogDistance,
		FogDensity,
		FogHeight,
		FogHeightScale,
		ColorSaturation,
		CameraRotation,
		LookAheadAngle,
		CameraStrength,
		CameraAcceleration,
		CameraSplineSpeed,
		LightBlend,
		LightIntensity,
		LeadTime,
		CameraSpline,
		CameraSplinePosition
	}

	[System.Serializable]
	public class Variable
	{
		public Name m_eName;
		public float m_fDistance;
		public float m_fValue;
		public Vector3 m_vValue;
		public Color m_cValue;
		public GameObject m_goValue;
	}

	public List<Variable> m_lstVariables = new List<Variable>();

	/// <summary>
	/// Finds the keys of this name either side of fDistance, and how far fDistance lies from the
	/// first to the second (0..1).
	/// </summary>
	private bool FindKeys(Name eName, float fDistance, out Variable cBefore, out Variable cAfter, out float fT)
	{
		cBefore = null;
		cAfter = null;
		fT = 0f;
		for (int i = 0; i < m_lstVariables.Count; i++)
		{
			Variable cVariable = m_lstVariables[i];
			if (cVariable.m_eName != eName)
			{
				continue;
			}
			if (cVariable.m_fDistance <= fDistance)
			{
				if (cBefore == null || cVariable.m_fDistance > cBefore.m_fDistance)
				{
					cBefore = cVariable;
				}
			}
			else if (cAfter == null || cVariable.m_fDistance < cAfter.m_fDistance)
			{
				cAfter = cVariable;
			}
		}

		if (cBefore == null && cAfter == null)
		{
			return false;
		}
		if (cBefore == null)
		{
			cBefore = cAfter;
		}
		if (cAfter == null)
		{
			cAfter = cBefore;
		}
		if (cAfter.m_fDistance > cBefore.m_fDistance)
		{
			fT = (fDistance - cBefore.m_fDistance) / (cAfter.m_fDistance - cBefore.m_fDistance);
		}
		return true;
	}

	public bool GetValue(Name eName, float fDistance, ref float fValue)
	{
		Variable cBefore, cAfter;
		float fT;
		if (!FindKeys(eName, fDistance, out cBefore, out cAfter, out fT))
		{
			return false;
		}
		fValue = Mathf.Lerp(cBefore.m_fValue, cAfter.m_fValue, fT);
		return true;
	}

	/// <summary>
	/// A key with an object gives that object's position, otherwise its vector.
	/// </summary>
	public bool GetValue(Name eName, float fDistance, ref Vector3 vValue)
	{
		Variable cBefore, cAfter;
		float fT;
		if (!FindKeys(eName, fDistance, out cBefore, out cAfter, out fT))
		{
			return false;
		}
		Vector3 vBefore = cBefore.m_goValue != null ? cBefore.m_goValue.transform.position : cBefore.m_vValue;
		Vector3 vAfter = cAfter.m_goValue != null ? cAfter.m_goValue.transform.position : cAfter.m_vValue;
		vValue = Vector3.Lerp(vBefore, vAfter, fT);
		return true;
	}

	public bool GetValue(Name eName, float fDistance, ref Color cValue)
	{
		Variable cBefore, cAfter;
		float fT;
		if (!FindKeys(eName, fDistance, out cBefore, out cAfter, out fT))
		{
			return false;
		}
		cValue = Color.Lerp(cBefore.m_cValue, cAfter.m_cValue, fT);
		return true;
	}

	/// <summary>
	/// Objects are not blended: the last key at or before fDistance holds, and before the first key
	/// there is none.
	/// </summary>
	public bool GetValue(Name eName, float fDistance, ref GameObject goValue)
	{
		Variable cBefore, cAfter;
		float fT;
		if (!FindKeys(eName, fDistance, out cBefore, out cAfter, out fT) || cBefore.m_fDistance > fDistance)
		{
			return false;
		}
		goValue = cBefore.m_goValue;
		return true;
	}

	/// <summary>
	/// Gives the objects of the keys either side and the blend between them, e.g. two lights to
	/// cross-fade.
	/// </summary>
	public bool GetValue(Name eName, float fDistance, ref GameObject goFrom, ref GameObject goTo, ref float fBlend)
	{
		Variable cBefore, cAfter;
		float fT;
		if (!FindKeys(eName, fDistance, out cBefore, out cAfter, out fT))
		{
			return false;
		}
		goFrom = cBefore.m_goValue;
		goTo = cAfter.m_goValue;
		fBlend = fT;
		return true;
	}
}
