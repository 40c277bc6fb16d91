/*
 * Finds the city map point that stands for a given game map, optionally matching a specific start
 * point. Points are collected once from the children, and requests for the world map are
 * redirected to its minimap version. If the requested start point matches nothing, the result is a
 * point with no start point, or failing that any point for the map.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    /// <summary>
    /// Holds a collection of map points and their appropriate data.
    /// </summary>
    [ExecuteInEditMode]
    public class UICityMapMapPointsManager : MonoBehaviour
    {
        private List<UICityMapMapPoint> m_mapPoints = new List<UICityMapMapPoint>();

        public void Init()
        {
            // Children, inactive ones included, are scanned only while the list is empty, so
            // points added after the first scan are not seen.
            if (m_mapPoints == null || m_mapPoints.Count == 0)
            {
                this.GetComponentsInChildren<UICityMapMapPoint>(true, m_mapPoints);
            }
        }

        public UICityMapMapPoint GetPointForMap(MapGameData data)
        {
            return GetPointForMap(data, StartPointID.Empty);
        }

        public UICityMapMapPoint GetPointForMap(MapGameData data, StartPointID startPoint)
        {
            Init();

            UICityMapMapPoint found = null;

            //in the case where we're traveling to the 'world space',
            //we actually want to look for the 'minimap' version of the map.
            if (data.ID == WorldMap.Instance.GetWorldMapGameData().Data.ID)
            {
                // World map requests are swapped for the minimap version of the world map, so the
                // loop compares against that version's ID.
                data = WorldMap.Instance.GetWorldMapGameData(false).Data;
            }

            for (int j = 0; j < m_mapPoints.Count; j++)
            {
                UICityMapMapPoint mapPoint = m_mapPoints[j];
                
                if (mapPoint && !DataReference.IsNullOrEmpty(mapPoint.AttachedMap) && mapPoint.AttachedMap.ID == data.ID)
                {
                    if (!startPoint.IsEmpty) //only check start point stuff if we actually requested specific start point data.
                    {
                        // A point with no start point of its own is kept as a fallback, and the
                        // last such point wins. A match by name or by location kind returns at
                        // once.
                        if (mapPoint.StartPoint.IsEmpty)
                        {
                            found = mapPoint;
                        }
                        else if (startPoint.Point == StartPoint.PointLocation.ReferenceByName)
                        {
                            if (startPoint.Name.Equals(mapPoint.StartPoint.Name))
                            {
                                return mapPoint;
                            }
                        }
                        else if (startPoint.Point == mapPoint.StartPoint.Point)
                        {
                            return mapPoint;
                        }
                    }
                    else
                    {
                        // Without a requested start point, the first point for the map is
                        // returned.
                        return mapPoint;
                    }
                }
            }

            // Example: asking for a named start point that no point carries returns a matching
            // point without a start point, if one exists. Otherwise it warns and searches again
            // with no start point, which gives the first point for the map or null.
            if (found == null && !startPoint.IsEmpty)
            {
                UIDebug.LogOnScreenWarning("Map '" + data.DebugName + "' does not have a Map Point on the City Map for '" + startPoint + "'. Falling back on an arbitrary point for that map.", UIDebug.Department.Design, 10f);

                return GetPointForMap(data, StartPointID.Empty);
            }
            else
            {
                return found;
            }
        }
    }
}
