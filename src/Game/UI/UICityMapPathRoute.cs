using System.Collections.Generic;
using UnityEngine;
using Game.GameData;

namespace Game.UI
{
	public class UICityMapPathRoute
	{
		/// <summary>
		/// Whether or not this route is the whole way there. 
		/// </summary>
		public bool Complete = true;

		/// <summary>
		/// The list of links that links up this path. 
		/// </summary>
		public List<UICityMapLink> Links = new List<UICityMapLink>();

		/// <summary>
		/// The starting node of this path.
		/// </summary>
		public ICityMapLocation Start
		{
			get { return Links.Count > 0 ? Links[0].From : null; }
		}

		/// <summary>
		/// The ending node for this path.
		/// </summary>
		public ICityMapLocation End
		{
			get { return Links.Count > 0 ? Links[Links.Count - 1].To : null; }
		}

		/// <summary>
		/// The total length of this route. 
		/// </summary>
		public float Length { get; private set; }

		public GameTimeInterval GetTravelTime(float travelSpeed)
		{
			return new GameTimeInterval((int)(60 * 60 * Length / travelSpeed));
		}

		public void RecalculateLength()
		{
			Length = 0;

			for (int i = 0; i < Links.Count; i++)
			{
				Length += Links[i].Length;
			}
		}

		/// <summary>
		/// Checks for any new encounters on the path.
		/// </summary>
		/// <param name="oldProgress">The old progress before event has been checked for complete.</param>
		/// <param name="newProgress">The new progress.</param>
		/// <param name="lastPath">The last path that has been checked for encounters.</param>
		/// <returns>Whether or not the progress is complete.</returns>
		public bool ProceedTo(float oldProgress, ref float newProgress, ref UICityMapRoad lastPath)
		{
			// Make progress be within the route's length. 
			newProgress = Mathf.Min(newProgress, Length);

			float preProgress;
			var currPath = GetPathAtDistance(oldProgress, out preProgress).Road;

			while (oldProgress < newProgress)
			{
				// It's a new path... 
				if (currPath != lastPath)
				{
					currPath.NextEncounter = currPath.GetNewEncounter();

					Onyx.SingletonBehavior<WorldMapGlobal>.Instance.IncrementTraverseCount(currPath);

					lastPath = currPath;
				}

				var encounterEvent = currPath.NextEncounter;

				// Whether or not the NormalizedPathDistance spec's it as being encounter on another end.
				var normalizedEncounterPosition = encounterEvent.NormalizedPathDistance;

				if (GetLastMapPoint(oldProgress) == currPath.B)
				{
					normalizedEncounterPosition = 1 - normalizedEncounterPosition;
				}

				// Make progress on the path. 
				var validProgress = Mathf.Min(newProgress - preProgress, currPath.Distance);

				// Path progress is the percentage of progress there was on the active path. 
				var pathProgress = (validProgress / currPath.Distance);

				// There was an event and there was progress towards the event. 
				if (!encounterEvent.IsEmpty && pathProgress >= normalizedEncounterPosition)
				{
					// Fire off the enounter.
					encounterEvent.Trigger();
					currPath.NextEncounter = CityMapEncounterEvent.Empty;

					// Set the new progress to the end of the event. 
					newProgress = preProgress + (currPath.Distance * normalizedEncounterPosition);

					// Return false that this event is now finished. 
					return false;
				}

				// Sum up the distance.
				preProgress += currPath.Distance;

				// Set the old progress to travel to the next distance.
				oldProgress = preProgress;

				// Get the next path.
				currPath = GetNextPath(currPath);
			}

			return true;
		}

		/// <summary>
		/// Renders the path to the line renderer from the start point.
		/// </summary>
		/// <param name="renderer">The line renderer.</param>
		/// <param name="progress">The progress of the current path.</param>
		public Vector3 Render(LineRenderer renderer, float progress)
		{
			var vertices = new List<Vector3>();

			for (int i = 0; i < Links.Count; i++)
			{
				var link = Links[i];

				link.Road.Render(vertices, progress, Links[i].Direction, Links[i].From);

				progress -= Links[i].Length;
			}

			renderer.positionCount = vertices.Count;
			renderer.SetPositions(vertices.ToArray());

			if (vertices.Count == 0)
			{
				return Links[0].From.GetLocalPosition();
			}

			return vertices[vertices.Count - 1];
		}

		public UICityMapMapPoint GetLastMapPoint(float progress)
		{
			if (progress < 0 || progress >= Length)
			{
				throw new System.ArgumentOutOfRangeException("progress", progress, string.Empty);
			}

			for (int i = 0; i < Links.Count; i++)
			{
				var link = Links[i];

				var length = link.Length;

				if (progress < length)
				{
					return Links[i].Road.GetLastPointByDirection(Links[i].Direction);
				}

				progress -= length;
			}

			throw new System.Exception("Programming error");
		}

		public UICityMapLink GetPathAtDistance(float distance, out float preProgress)
		{
			if (distance == 0)
			{
				preProgress = 0;
				return Links[0];
			}

			distance = Mathf.Clamp(distance, 0, Length);

			preProgress = 0;

			for (int i = 0; i < Links.Count; i++)
			{
				var currLength = Links[i].Length;

				if (distance < (currLength + 0.0001f))
				{
					return Links[i];
				}

				distance -= currLength;
				preProgress += currLength;
			}

			throw new System.Exception("Programming error");
		}

		public UICityMapRoad GetNextPath(UICityMapRoad path)
		{
			for (int i = 0; i < Links.Count; i++)
			{
				if (Links[i].Road == path)
				{
					return (i < (Links.Count - 1)) ? Links[i + 1].Road : null;
				}
			}

			throw new System.ArgumentException("That UICityMapPath is not in the route.", "path");
		}
	}
}
