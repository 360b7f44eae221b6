// Stand-in for UnityEngine.Animator and its types (Unity 4): parameters by name and hash, CrossFade sets a layer's state, state time advances with the frames; no animation data, so no root motion and no transitions.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AvatarTarget
	{
		Root = 0,
		Body = 1,
		LeftFoot = 2,
		LeftHand = 4,
		RightHand = 5
	}

	public enum AvatarIKGoal
	{
		LeftFoot = 0,
		RightFoot = 1,
		LeftHand = 2,
		RightHand = 3
	}

	public enum HumanBodyBones
	{
		LeftFoot = 5,
		RightFoot = 6,
		LeftHand = 17,
		RightHand = 18
	}

	public struct MatchTargetWeightMask
	{
		Vector3 m_vecPositionXYZWeight;
		float m_fRotationWeight;

		public MatchTargetWeightMask(Vector3 positionXYZWeight, float rotationWeight)
		{
			m_vecPositionXYZWeight = positionXYZWeight;
			m_fRotationWeight = rotationWeight;
		}
	}

	public struct AnimatorStateInfo
	{
		int m_nNameHash;
		float m_fNormalizedTime;

		internal AnimatorStateInfo(int nameHash, float normalizedTime)
		{
			m_nNameHash = nameHash;
			m_fNormalizedTime = normalizedTime;
		}

		public int nameHash { get { return m_nNameHash; } }
		public float normalizedTime { get { return m_fNormalizedTime; } }
	}

	public class RuntimeAnimatorController : Object
	{
	}

	public class Animator : Behaviour
	{
		// Each state lasts this long, as no clip lengths are known.
		const float m_fStateLength = 1f;

		Dictionary<int, float> m_dicFloats = new Dictionary<int, float>();
		Dictionary<int, bool> m_dicBools = new Dictionary<int, bool>();
		List<int> m_lstLayerStates = new List<int> { 0 };
		List<float> m_lstLayerTimes = new List<float> { 0f };
		List<float> m_lstLayerWeights = new List<float> { 1f };
		Vector3[] m_avecIKPositions = new Vector3[4];
		Quaternion[] m_aqIKRotations = new Quaternion[4];
		float[] m_afIKPositionWeights = new float[4];
		float[] m_afIKRotationWeights = new float[4];
		RuntimeAnimatorController m_cController;
		float m_fSpeed = 1f;
		float m_fFeetPivotActive;

		public float speed { get { return m_fSpeed; } set { m_fSpeed = value; } }
		public float feetPivotActive { get { return m_fFeetPivotActive; } set { m_fFeetPivotActive = value; } }
		public RuntimeAnimatorController runtimeAnimatorController { get { return m_cController; } set { m_cController = value; } }
		public int layerCount { get { return m_lstLayerStates.Count; } }
		public Vector3 deltaPosition { get { return Vector3.zero; } }
		public Quaternion deltaRotation { get { return Quaternion.identity; } }

		/// <summary>
		/// CRC-32 of the UTF-8 bytes: the same string always gives the same hash.
		/// </summary>
		public static int StringToHash(string name)
		{
			return (int)System.IO.Hashing.Crc32.HashToUInt32(System.Text.Encoding.UTF8.GetBytes(name));
		}

		public void SetBool(string name, bool value) { m_dicBools[StringToHash(name)] = value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { bool bValue; m_dicBools.TryGetValue(id, out bValue); return bValue; }
		public void SetFloat(string name, float value) { m_dicFloats[StringToHash(name)] = value; }
		public float GetFloat(string name) { float fValue; m_dicFloats.TryGetValue(StringToHash(name), out fValue); return fValue; }

		/// <summary>
		/// Triggers are kept as set bools; no controller consumes them.
		/// </summary>
		public void SetTrigger(string name) { m_dicBools[StringToHash(name)] = true; }
		public void ResetTrigger(string name) { m_dicBools[StringToHash(name)] = false; }

		/// <summary>
		/// A short state name on layer 0 is taken as "Base Layer.name"; a name with a dot is a full path.
		/// </summary>
		public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			string strPath = stateName.Contains(".") || layer > 0 ? stateName : "Base Layer." + stateName;
			CrossFade(StringToHash(strPath), transitionDuration, layer, normalizedTime);
		}

		/// <summary>
		/// Sets the layer's current state at once (transitions aren't simulated). Without a normalized
		/// time a new state starts at 0 and the same state keeps its time.
		/// </summary>
		public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			int nLayer = Mathf.Max(layer, 0);
			GrowLayers(nLayer);
			if (!float.IsNegativeInfinity(normalizedTime))
			{
				m_lstLayerTimes[nLayer] = normalizedTime;
			}
			else if (m_lstLayerStates[nLayer] != stateNameHash)
			{
				m_lstLayerTimes[nLayer] = 0f;
			}
			m_lstLayerStates[nLayer] = stateNameHash;
		}

		public void ForceStateNormalizedTime(float normalizedTime)
		{
			m_lstLayerTimes[0] = normalizedTime;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (layerIndex < 0 || layerIndex >= m_lstLayerStates.Count)
			{
				return new AnimatorStateInfo();
			}
			return new AnimatorStateInfo(m_lstLayerStates[layerIndex], m_lstLayerTimes[layerIndex]);
		}

		/// <summary>
		/// No layer is ever in a transition, so there is no next state.
		/// </summary>
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo();
		}

		public bool IsInTransition(int layerIndex)
		{
			return false;
		}

		public float GetLayerWeight(int layerIndex)
		{
			return layerIndex < m_lstLayerWeights.Count ? m_lstLayerWeights[layerIndex] : 0f;
		}

		public void SetLayerWeight(int layerIndex, float weight)
		{
			GrowLayers(layerIndex);
			m_lstLayerWeights[layerIndex] = weight;
		}

		/// <summary>
		/// Layers past the base one exist once a call names them (the controller asset isn't here).
		/// </summary>
		void GrowLayers(int layerIndex)
		{
			while (m_lstLayerStates.Count <= layerIndex)
			{
				m_lstLayerStates.Add(0);
				m_lstLayerTimes.Add(0f);
				m_lstLayerWeights.Add(0f);
			}
		}

		/// <summary>
		/// There is no animation to bend towards the target: matching moves nothing.
		/// </summary>
		public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime = 1f)
		{
		}

		public void InterruptMatchTarget(bool completeMatch = true)
		{
		}

		/// <summary>
		/// There is no skeleton: every bone is the Animator's own transform.
		/// </summary>
		public Transform GetBoneTransform(HumanBodyBones humanBoneId)
		{
			return transform;
		}

		public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { m_avecIKPositions[(int)goal] = goalPosition; }
		public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { m_aqIKRotations[(int)goal] = goalRotation; }
		public void SetIKPositionWeight(AvatarIKGoal goal, float value) { m_afIKPositionWeights[(int)goal] = value; }
		public void SetIKRotationWeight(AvatarIKGoal goal, float value) { m_afIKRotationWeights[(int)goal] = value; }

		public void Update(float deltaTime)
		{
			StepFrame(deltaTime);
		}

		/// <summary>
		/// Called by FrameLoop for each enabled Animator: every layer's state time advances by
		/// dt * speed over the state length.
		/// </summary>
		internal void StepFrame(float dt)
		{
			for (int i = 0; i < m_lstLayerTimes.Count; i++)
			{
				m_lstLayerTimes[i] += dt * m_fSpeed / m_fStateLength;
			}
		}
	}
}
