using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Keeps named lists of marker points on the spline of the same object, stored by distance from the
/// start of the spline.
/// </summary>
[System.Serializable]
[AddComponentMenu("Scripts/Spline/Spline Marker Set")]
[RequireComponent (typeof(BezierSplineGO))]
[ExecuteInEditMode]
public class SplineMarkerSet : MonoBehaviour {

	public enum Name
	{
		/// <summary>
		/// Values are single bits, but lookups use them only as dictionary keys.
		/// </summary>
		LiftPositions = 0x01,
		PatrolZonePositions = 0x02,
		SummonElumPositions = 0x04,
		JunctionBox = 0x08,
		PausePosition = 0x10,
		StageEnterPosition = 0x20
	};
		
	[System.Serializable]
	public class Marker
	{	
		[SerializeField]
		private float m_distanceFromStart;
		
		/// <summary>
		/// Not serialized; Awake rebuilds it from the stored distance.
		/// </summary>
		BezierSplineGO.Position m_splinePosition;

		public Marker(float distanceFromStart, BezierSplineGO.Position splinePosition)
		{
			m_distanceFromStart = distanceFromStart;
			m_splinePosition = splinePosition;
		}

		public float DistanceFromStart
		{
			get
			{
				return m_distanceFromStart;
			}
		}
		
		public BezierSplineGO.Position SplinePosition
		{
			get
			{
				return m_splinePosition;
			}
		}
	}

	[System.Serializable]
	public class MarkerList
	{
		[SerializeField]
		private List<Marker> m_markers = new List<Marker>();

		public List<Marker> Markers
		{
			get
			{
				return m_markers;
			}
		}
	}

	//impelemnted nameless dictionary comparer in order for Dictionary.Contains function to work
	//unity does not allow to serialize a dictionary (which has more control over contents and does fast lookups) so we serialize a list
	private class MyNameComparer : IEqualityComparer<Name>
	{
		/// <summary>
		/// A dedicated comparer for the enum keys so the dictionary compares them without the
		/// default comparer.
		/// </summary>
		public static readonly MyNameComparer Instance = new MyNameComparer();
		
		public bool Equals(Name x, Name y)
		{			
			return x == y;									
		}
		
		public int GetHashCode(Name obj)
		{
			return (int)obj;
		}
	}
	
	private bool m_showPoints;
	private Name m_showName;

	/// <summary>
	/// The dictionary is the working copy; m_keys and m_values hold it in parallel lists for
	/// serialization.
	/// </summary>
	private Dictionary<Name, MarkerList> m_marker_lists = new Dictionary<Name, MarkerList>(MyNameComparer.Instance);
	[SerializeField]
	private List<Name> m_keys    = new List<Name>();
	[SerializeField]
	private List<MarkerList> m_values = new List<MarkerList>();

	private SplineMarkerSet()
	{
	}
	
	public Dictionary<Name, MarkerList> MarkerLists
	{
		get
		{
			return m_marker_lists;
		}
	}
	
	/// <summary>
	/// Only run in the editor, because the serialized lists matter only when the scene is saved
	/// there.
	/// </summary>
	private void UpdateSerializeLists()
	{
		if (Application.isEditor)
		{
			// Both lists are rebuilt together so index i of keys always matches index i of values.
			m_keys.Clear();
			m_values.Clear();
			
			foreach (KeyValuePair<Name, MarkerList> marker_list in MarkerLists)
			{
				m_keys.Add(marker_list.Key);
				m_values.Add(marker_list.Value);
			}
		}
	}
	
	public Marker CreateMarker( float distanceFromStart )
	{
		var bezierSplineGO = GetComponent<BezierSplineGO>();

		return new Marker(distanceFromStart, bezierSplineGO.AddDistance(BezierSplineGO.StartPosition, distanceFromStart));
	}
	
	public void InsertMarker(Name name, int index, float distanceFromStart)
	{
		if( MarkerLists.ContainsKey(name) == false )
		{
			MarkerLists.Add(name, new MarkerList());

			// Rebuilt only when a name is added or removed; the MarkerList instances are shared,
			// so new markers inside them need no rebuild.
			UpdateSerializeLists();				
			MarkerLists[name].Markers.Add(CreateMarker(distanceFromStart));
		}
		else
		{
			// An index past the end appends the marker.
			if (index >= MarkerLists[name].Markers.Count)
				index = MarkerLists[name].Markers.Count;

			MarkerLists[name].Markers.Insert(index, CreateMarker(distanceFromStart));
		}
	}
	
	public void RemoveMarker(Name name, int index)
	{
		//remove marker ...
		if (MarkerLists.ContainsKey(name))
		{
			var marker_list = MarkerLists[name];

			// Throws on an index outside the list; no clamping here.
			marker_list.Markers.RemoveAt(index);

			//remove empty MarkerList
			if (marker_list.Markers.Count == 0)
			{		
				// Empty lists are dropped so ContainsKey means at least one marker exists.
				MarkerLists.Remove(name);
				UpdateSerializeLists();
			}
		}
	}

	public void RemoveMarkers(Name name)
	{
		//remove marker ...
		if (MarkerLists.ContainsKey(name))
		{
			MarkerLists.Remove(name);
			UpdateSerializeLists();
		}
	}
	
	public int GetMarkerCount(Name name)
	{
		if (MarkerLists.ContainsKey(name))
		{
			return MarkerLists[name].Markers.Count;
		}
		return 0;
	}
	
	public BezierSplineGO.Position GetMarkerPosition(Name name, int index)
	{
		if (MarkerLists.ContainsKey(name))
		{
			var marker_list = MarkerLists[name];

			// Out of range indices are clamped to the first or last marker instead of throwing.
			if (index < 0)
				index = 0;
			else if (index >= marker_list.Markers.Count)
				index = marker_list.Markers.Count - 1;
			
			return marker_list.Markers[index].SplinePosition;
		}
		return BezierSplineGO.StartPosition;
	}

//routine to get nearest marker point to given position
	public bool GetNearestMarkerIndex(Name name, BezierSplineGO.Position position, out int outIndex, out float outDistance)
	{		
		return GetNearestMarkerIndex(name, position.DistanceFromStart, out outIndex, out outDistance);
	}
	
	public bool GetNearestMarkerIndex(Name name, float distanceFromStart, out int outIndex, out float outDistance)
	{		
		if (MarkerLists.ContainsKey(name))
		{
			var marker_list = MarkerLists[name];
			
			//set our initial nearest marker
			int nearest_marker_index = 0;			
			// Expects at least one marker; the list is never left empty by RemoveMarker.
			float nearest_marker_distance = (marker_list.Markers[0].DistanceFromStart - distanceFromStart);
			
			//check if another marker is closer to given distance
			for (int i = 1; i < marker_list.Markers.Count; i++)
			{
				float force_2d = marker_list.Markers[i].DistanceFromStart - distanceFromStart;
				
				//if force of second marker is better than our nearest marker, swap out the nearest marker
				if (Mathf.Abs(force_2d) < Mathf.Abs(nearest_marker_distance))
				{
					nearest_marker_index = i;
					nearest_marker_distance = force_2d;
				}
				else
				{
					//nothing else will be better than this
					break;
				}
			}
			
			outIndex = nearest_marker_index;
			// Signed, unlike the lower and higher searches, which return absolute values.
			outDistance = nearest_marker_distance; //negative value if nearest marker is behind given distance
			return true;
		}
		
		outIndex = 0;
		outDistance = 0.0f;
		return false;
	}


	public bool GetNearestMarkerPair(	Name name, float fDistanceFromStart,
										out int nClosestIndex, out int nSecondClosestIndex )
	{
		if (MarkerLists.ContainsKey(name))
		{
			var marker_list = MarkerLists[name];
			
			if (marker_list.Markers.Count >= 2)
			{
				//a Dictionary sorts by hash, not insert time, so use a SortedList
				SortedList<float, int> nearestList = new SortedList<float, int>();

				for (int i = 0; i < marker_list.Markers.Count; i++)
				{
					float distance = Mathf.Abs( marker_list.Markers[i].DistanceFromStart - fDistanceFromStart );
					
					// Two markers at the same absolute distance are kept apart by nudging the later
					// key up until it is free, as Add throws on a duplicate key.
					while( nearestList.ContainsKey( distance ) )
					{
						distance += 0.00001f;
					}
					nearestList.Add( distance, i);
				}

				// SortedList keeps keys ascending, so the first two values are the closest and
				// second closest.
				nClosestIndex	  		= 	nearestList.Values[ 0 ];
				nSecondClosestIndex	  	= 	nearestList.Values[ 1 ];
				
				return true;
			}
		}

		nClosestIndex 	  	= 	-1;
		nSecondClosestIndex = 	-1;
		return false;
	}
	
	public bool GetNearestLowerMarkerIndex(Name name, float distanceFromStart, out int outIndex, out float outDistance)
	{		
		if (MarkerLists.ContainsKey(name))
		{
			var marker_list = MarkerLists[name];
			
			//if the first marker is already further away, don't even consider it.
			if (marker_list.Markers.Count > 0 && marker_list.Markers[0].DistanceFromStart < distanceFromStart)
			{
				//set our initial nearest marker
				int nearest_marker_index = 0;			
				float nearest_marker_distance = Mathf.Abs(marker_list.Markers[0].DistanceFromStart - distanceFromStart);
				
				//check if another marker is closer to given distance
				for (int i = 1; i < marker_list.Markers.Count; i++)
				{
					//most markers are either further away, or already closer
					if (marker_list.Markers[i].DistanceFromStart < distanceFromStart)
					{					
						float force_2d = Mathf.Abs(marker_list.Markers[i].DistanceFromStart - distanceFromStart);
						
						//if force of second marker is better than our nearest marker, swap out the nearest marker
						if (force_2d < nearest_marker_distance)
						{
							nearest_marker_index = i;
							nearest_marker_distance = force_2d;
						}
					}
					else
					{
						//nothing else will be better than this because this entire list is sorted by DistanceFromStart
						break;
					}
				}
				
				outIndex = nearest_marker_index;
				outDistance = nearest_marker_distance;
				return true;
			}
		}
		
		outIndex = 0;
		outDistance = 0.0f;
		return false;
	}
	
	public bool GetNearestHigherMarkerIndex(Name name, float distanceFromStart, out int outIndex, out float outDistance)
	{		
		if (MarkerLists.ContainsKey(name))
		{
			var marker_list = MarkerLists[name];
			
			//if the last marker is closer to us, don't even consider it
			if (marker_list.Markers.Count > 0 && marker_list.Markers[marker_list.Markers.Count - 1].DistanceFromStart > distanceFromStart)
			{
				//set our initial nearest marker
				int nearest_marker_index = marker_list.Markers.Count - 1;			
				float nearest_marker_distance = Mathf.Abs(marker_list.Markers[marker_list.Markers.Count - 1].DistanceFromStart - distanceFromStart);
				
				//check if another marker is closer to given distance
				for (int i = marker_list.Markers.Count - 2; i >= 0; i--)
				{
					if (marker_list.Markers[i].DistanceFromStart > distanceFromStart)
					{
						float force_2d = Mathf.Abs(marker_list.Markers[i].DistanceFromStart - distanceFromStart);
						
						//if force of second marker is better than our nearest marker, swap out the nearest marker
						if (force_2d < nearest_marker_distance)
						{
							nearest_marker_index = i;
							nearest_marker_distance = force_2d;
						}
					}
					else
					{
						//nothing else will be better than this
						break;
					}
				}
				
				outIndex = nearest_marker_index;
				outDistance = nearest_marker_distance;
				return true;
			}
		}
		
		outIndex = 0;
		outDistance = 0.0f;
		return false;
	}
	
	public void Awake() {
		// Rebuilds the dictionary from the serialized lists; extra entries in the longer list are
		// ignored.
		MarkerLists.Clear();
		if(m_keys != null && m_values != null)
		{
			for(int i=0; i<m_keys.Count && i<m_values.Count; ++i)
			{
				MarkerLists.Add(m_keys[i], m_values[i]);
			}
		}
		foreach( var markerList in MarkerLists.Values )
		{
			for( int j=0; j<markerList.Markers.Count; ++j )
			{
				// Spline positions are not serialized, so each marker is recreated from its stored
				// distance.
				markerList.Markers[j] = CreateMarker( markerList.Markers[j].DistanceFromStart );
			}
		}
	}
		
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	// Editor stuff below
	public bool ShowPoints
	{
		get { return m_showPoints; }
		set { m_showPoints = value; }
	}
	
	public Name ShowName
	{
		get { return m_showName; }
		set { m_showName = value; }
	}
	
	private float m_showSize = 1.0f;
	
	public float ShowSize {
		get{ return m_showSize; }
		set{ m_showSize = value; }
	}
	
	private static Color[] m_debugColors = { Color.cyan, Color.yellow, Color.magenta, Color.red, Color.green, Color.white };

	public static Color[] DebugColors
	{
		get { return m_debugColors; }
	} 
	
	void OnDrawGizmosSelected()
	{
		if (Application.isEditor && ShowPoints)
		{
			var bezierSplineGO = GetComponent<BezierSplineGO>();
			if (bezierSplineGO && MarkerLists.ContainsKey(ShowName))
			{
				for (int j = 0; j < MarkerLists[ShowName].Markers.Count; ++j)
				{
					// Colours repeat every six markers.
					Gizmos.color = DebugColors [j % DebugColors.Length];
					Gizmos.DrawSphere(bezierSplineGO.CalculatePoint(MarkerLists[ShowName].Markers[j].SplinePosition.T),
					                  m_showSize);
				}
			}
		}
	}
}
