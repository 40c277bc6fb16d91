using Onyx;
using System;
using System.Collections.Generic;
using Game.GameData;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	/// <summary>
	/// Represents a path to take from one location to another location. 
	/// </summary>
	[ExecuteInEditMode]
	public class UICityMapRoad : BaseVertList
	{
		[Tooltip("The starting node for this path segment.")]
		public UICityMapMapPoint A;
		[Tooltip("The ending node for this path segment.")]
		public UICityMapMapPoint B;
		[Tooltip("List of weighted random encounters the player can encounter on this road.")]
		public RandomEncounterData[] RandomEncounters;
		[Tooltip("List of encounters the player will always encounter on this road (1 per trip).")]
		public AlwaysEncounterData[] AlwaysEncounters;
		[Tooltip("The chance that the party will get an encounter when traveling this path.")]
		[Range(0, 1)]
		public float ChanceOfRandomEncounter = 1;

		[SerializeField, ReadOnlyProperty]
		private string m_uniqueId;

		private Guid m_uniqueIdGuid;
		bool m_hasCheckedDuplicateGuid;
		bool m_calculatedDistance;
		float m_distance;

		/// <summary>
		/// Gets the unique ID for this Road. 
		/// </summary>
		public Guid UniqueID
		{
			get
			{
				if (m_uniqueIdGuid == Guid.Empty && !string.IsNullOrEmpty(m_uniqueId))
				{
					m_uniqueIdGuid = new Guid(m_uniqueId);
				}

				return m_uniqueIdGuid;
			}
		}

		public float Distance
		{
			get
			{
				if (!m_calculatedDistance)
				{
					RecalculateDistance();
					m_calculatedDistance = true;
				}

				return m_distance;
			}
		}

		private int VertListCount { get { return VertList.Count + 2; } }
		public bool WasTraversed { get; set; }
		public bool HasEncounters { get { return (RandomEncounters != null && RandomEncounters.Length > 0) || (AlwaysEncounters != null && AlwaysEncounters.Length > 0); } }

		public CityMapEncounterEvent NextEncounter { get; set; }

		public Vector3 this[int key]
		{
			get
			{
				key--;

				if (key == -1)
				{
					return (A == null) ? Vector3.zero : A.transform.localPosition;
				}
				else if (key == VertList.Count)
				{
					return (B == null) ? Vector3.zero : B.transform.localPosition;
				}

				return VertList[key];
			}
		}

		protected override void OnyxValidate()
		{
			base.OnyxValidate();

			if (UniqueID == Guid.Empty)
			{
				m_uniqueIdGuid = Guid.NewGuid();
				m_uniqueId = m_uniqueIdGuid.ToString();
			}
			else if (!Application.isPlaying && !m_hasCheckedDuplicateGuid && this.IsNewThisSession())
			{
				m_uniqueIdGuid = Guid.NewGuid();
				m_uniqueId = m_uniqueIdGuid.ToString();
				m_hasCheckedDuplicateGuid = true;
			}
		}

		public override bool IsVertListClosed()
		{
			return false;
		}

		public override Plane GetDrawPlane()
		{
			return new Plane(transform.forward, transform.position);
		}

		public UICityMapMapPoint GetLastPointByDirection(int direction)
		{
			if (direction == -1)
			{
				return B;
			}
			else if (direction == 1)
			{
				return A;
			}
			else
			{
				throw new ArgumentOutOfRangeException("direction", direction, string.Empty);
			}
		}

		private void RecalculateDistance()
		{
			if (A == null || B == null)
			{
				UIDebug.LogOnceOnlyWarning("CityMap Path '" + name + "' is missing an endpoint.", this, UIDebug.Department.Design, 10);
				return;
			}

			m_distance = 0;

			var lastPoint = this[0];

			// Calculate distance...
			for (int i = 0; i < VertListCount; i++)
			{
				m_distance += (this[i] - lastPoint).magnitude;
				lastPoint = this[i];
			}

			// Add the ending...
			m_distance += (this[VertListCount - 1] - lastPoint).magnitude;
		}

		/// <summary>
		/// Gets the other end of the path...
		/// </summary>
		public UICityMapMapPoint GetOtherPoint(UICityMapMapPoint point)
		{
			if (point == A)
			{
				return B;
			}
			else if (point == B)
			{
				return A;
			}

			throw new ArgumentException("Point is not either of the ends of this path.", "point");
		}

		#region Encounters

		public CityMapEncounterEvent GetNewEncounter()
		{
			try
			{
				OEIRandom.Seed(GetRandomSeed());

				// First, check for a any always encounters that needs to fire first.
				for (int i = 0; AlwaysEncounters != null && i < AlwaysEncounters.Length; i++)
				{
					if (AlwaysEncounters[i].IsValid())
					{
						return new CityMapEncounterEvent(AlwaysEncounters[i].GameData.Data, AlwaysEncounters[i].ForcePosition ? AlwaysEncounters[i].ForcedPosition : OEIRandom.FloatValue());
					}
				}

				var encounter = ChooseRandomEncounter();

				if (!encounter.IsNullOrEmpty())
				{
					if (SingletonBehavior<WorldMapGlobal>.Instance.IsRandomEncounterTime(this))
					{
						SingletonBehavior<WorldMapGlobal>.Instance.ResetEncounterFailedCount(this);
						return new CityMapEncounterEvent(encounter, OEIRandom.FloatValue());
					}

					SingletonBehavior<WorldMapGlobal>.Instance.IncrementEncounterFailedCount(this);
				}

				return CityMapEncounterEvent.Empty;
			}
			finally
			{
				OEIRandom.PopSeed();
			}
		}

		private WorldMapEncounterGameData ChooseRandomEncounter()
		{
			var list = new List<RandomEncounterData>();

			for (int i = 0; i < RandomEncounters.Length; i++)
			{
				if (RandomEncounters[i].IsValid())
				{
					list.Add(RandomEncounters[i]);
				}
			}

			var multipathEncounters = SingletonBehavior<UICityMapEncounterManager>.Instance.GetMultipathEncountersForPath(this);

			foreach (var encounter in multipathEncounters)
			{
				if (encounter.IsValid())
				{
					list.Add(encounter);
				}
			}

			var chosen = OEIRandom.WeightedElement(list, encounter => encounter.Weight);
			if (chosen != null)
			{
				return chosen.GameData.Data;
			}

			return null;
		}

		private int GetRandomSeed()
		{
			return GameState.PlayerCharacter.SessionID.GetHashCode() + SingletonBehavior<WorldMapGlobal>.Instance.GetTraverseCount(this) * 13;//Arbitrary and selfish. Oh and prime.
		}

		#endregion

		protected override void OnDrawGizmos()
		{
			DrawLines(WasTraversed ? Color.grey : Color.red);
		}

		void OnDrawGizmosSelected()
		{
			DrawLines(Color.yellow);

			Gizmos.color = Color.yellow;

			if (AlwaysEncounters != null)
			{
				for (int i = 0; i < AlwaysEncounters.Length; i++)
				{
					if (AlwaysEncounters[i] != null && AlwaysEncounters[i].ForcePosition)
					{
						Gizmos.DrawWireCube(transform.TransformPoint(SampleByRatio(AlwaysEncounters[i].ForcedPosition)), new Vector3(0.01f, 0.01f, 0.01f));
					}
				}
			}
		}

		void DrawLines(Color color)
		{
			Gizmos.color = color;

			var lastVertice = transform.TransformPoint(this[0]);

			for (int i = 1; i < VertListCount - 1; ++i)
			{
				var point = transform.TransformPoint(this[i]);
				Gizmos.DrawLine(lastVertice, point);
				lastVertice = point;
			}

			// Draw preview lines FROM THE LAST POINT. 
			if (DrawPreview)
			{
				var point = transform.TransformPoint(PreviewPoint);
				Gizmos.DrawLine(lastVertice, point);
				lastVertice = point;
			}

			// Finish off to the end of the vertice list.
			if (lastVertice != Vector3.zero)
			{
				Gizmos.DrawLine(lastVertice, transform.TransformPoint(this[VertListCount - 1]));
			}
		}

		/// <summary>
		/// Renders the portion of the path that was travelled.
		/// </summary>
		/// <param name="vertices">List of vertices to set new points.</param>
		/// <param name="progress">Progress down this route.</param>
		public void Render(List<Vector3> vertices, float progress, int direction, ICityMapLocation startPoint)
		{
			// Don't render if there's no progress.
			if (progress <= 0)
			{
				return;
			}

			int vertExIdx = direction >= 0 ? 0 : VertListCount - 1;

			Vector3 vertex;

			// If it's a map point, we're going to use the map point's location as the exact start.
			if (startPoint is UICityMapMapPoint)
			{
				vertex = this[vertExIdx];
			}
			// If this is only a location, then we need to render a starting spot where the path was left off at.
			else if (startPoint is UICityMapRoadLocation)
			{
				float traceForward = ((UICityMapRoadLocation)startPoint).Distance;
				vertex = SampleByDistance(traceForward);
				vertices.Add(vertex);

				// Cycle through the vertices until we've  The values will be used later by the for loop. 
				for (int i = 1; i < VertListCount; i++)
				{
					traceForward -= (this[i] - this[i - 1]).magnitude;

					if (traceForward <= 0)
					{
						vertExIdx = i;
						break;
					}
				}

				// We subtract because we're facing backwards.
				if (direction < 0)
				{
					vertExIdx--;
				}
			}
			else
			{
				throw new NotSupportedException();
			}

			// Loop through adding measured distance until progress is exhausted.
			for (int i = vertExIdx; i >= 0 && i < VertListCount; i += direction)
			{
				Vector3 nextVertex = this[i];

				var diff = nextVertex - vertex;
				var mag = diff.magnitude;

				diff.Normalize();

				// If our progress is less than the sum of everything, then we need to get how close we are to the next point in the vertlist.
				if (progress < mag)
				{
					vertices.Add(vertex + (diff * progress));
				}
				else
				{
					// Otherwise render a line to it. 
					vertices.Add(vertex + diff);
					vertices.Add(nextVertex - diff);
					vertices.Add(nextVertex);
				}

				// Set vertex to next Vector3 for the next line.
				progress -= mag;
				vertex = nextVertex;

				if (progress <= 0)
				{
					break;
				}
			}
		}

		public Vector3 SampleByDistance(float distance)
		{
			return SampleByRatio(distance / Distance);
		}

		public Vector3 SampleByRatio(float ratio)
		{
			if (ratio > 1 || ratio < 0)
			{
				throw new System.ArgumentOutOfRangeException("ratio", ratio, string.Empty);
			}

			var lastPos = this[0];
			var traceDist = ratio * Distance;

			for (int i = 0; i < VertListCount; i++)
			{
				var nextVert = this[i];

				var diff = nextVert - lastPos;

				var mag = diff.magnitude;
				diff.Normalize();

				if (traceDist <= mag)
				{
					return lastPos + (diff * traceDist);
				}

				traceDist -= mag;
				lastPos = nextVert;
			}

			throw new System.Exception("Programming error");
		}
	}
}
