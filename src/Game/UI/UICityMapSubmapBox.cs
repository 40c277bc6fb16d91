using Game.GameData;
using Onyx;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	/// <summary>
	/// UI element for each Submap highlight you can travel through.
	/// </summary>
	public class UICityMapSubmapBox : UIPopulator
	{
		public TextMeshPro TitleLabel;
		public UITweener ShowHideTween;

		private CityMapZoneGameData m_currentZone;
		private CityMapZoneGameData m_nextZone;
		private MapGameData m_forceHighlightMap = null;//Normally null

		public UICityMapManager Owner { get; private set; }

		protected override void OnyxAwake()
		{
			Owner = GetComponentInParent<UICityMapManager>();

			base.OnyxAwake();

			ShowHideTween.ResetToStart();
		}

		protected override void OnyxDisable()
		{
			ShowHideTween.ResetTo(0);
			m_nextZone = null;
			m_currentZone = null;

			base.OnyxDisable();
		}

		/// <summary>
		/// Shows the submap choices for a region. 
		/// </summary>
		/// <param name="zone">The zone.</param>
		public void Show(CityMapZoneGameData zone)
		{
			if (ShowHideTween.tweenFactor <= 0)
			{
				LoadZone(zone);
				m_nextZone = null;
				ShowHideTween.Play(true);
			}
			else
			{
				m_nextZone = zone;
				ShowHideTween.Play(false);
			}
		}

		public bool IsShowing(CityMapZoneGameData zone)
		{
			return !m_currentZone.IsNullOrEmpty() && m_currentZone == zone;
		}

		public bool IsShowingOrWillShow(CityMapZoneGameData zone)
		{
			return !m_currentZone.IsNullOrEmpty() && m_currentZone == zone ||
				!m_nextZone.IsNullOrEmpty() && m_nextZone == zone;
		}

		private void OnTweenEnd()
		{
			if (ShowHideTween.direction == AnimationOrTween.Direction.Reverse && !m_nextZone.IsNullOrEmpty())
			{
				LoadZone(m_nextZone);
				m_nextZone = null;
				ShowHideTween.Play(true);
			}
		}

		private void LoadZone(CityMapZoneGameData zone)
		{
			m_currentZone = zone;
			TitleLabel.text = IDisplayNameUtilities.GetName(zone);

			int i = 0;
			foreach (var submap in GetVisibleSubmaps(zone))
			{
				var submapTrigger = ActivateClone<UICityMapSubmapTrigger>(i);
				submapTrigger.Set(i + 1, submap);
				submapTrigger.SetForceHighlight(m_forceHighlightMap != null && submapTrigger.MapData == m_forceHighlightMap);
				i++;
			}

			Populate(i);
		}

		///Returns only the submaps that are visible or greater and ShowOnCityMap is true.
		private static IEnumerable<MapGameData> GetVisibleSubmaps(CityMapZoneGameData zone)
		{
			var maps = zone.GetMapsInZone();

			for (int i = 0; i < maps.Count; ++i)
			{
				var visibility = SingletonBehavior<WorldMap>.Instance.GetVisibility(maps[i]);

				if (WorldMap.IsVisibleType(visibility) && maps[i].ShowOnCityMap)
				{
					yield return maps[i];
				}
			}
		}

		/// <summary>
		/// Deselects/Hides.
		/// </summary>
		public void Hide()
		{
			m_currentZone = null;
			ShowHideTween.Play(false);
		}

		/// <summary>
		/// Checks if only one submap of the zone is available on the city map.
		/// </summary>
		public static bool IsOnlyOneSceneAvailable(CityMapZoneGameData zone)
		{
			return !GetVisibleSubmaps(zone).AnyX(2);
		}

		/// <summary>
		/// Forces the specified map to show as highlighted
		/// </summary>
		/// <param name="mapData">Map data.</param>
		/// <param name="state">If set to <c>true</c> forces the map to show as highlighted.</param>
		public void SetMapForceHighlight(MapGameData mapData, bool state)
		{
			if (state)
			{
				m_forceHighlightMap = mapData;
			}
			else if (m_forceHighlightMap == mapData)
			{
				m_forceHighlightMap = null;
			}

			foreach (var submapTrigger in ActiveChildren)
			{
				var uiCitySubmapTrigger = submapTrigger.GetComponent<UICityMapSubmapTrigger>();
				uiCitySubmapTrigger.SetForceHighlight(m_forceHighlightMap != null && uiCitySubmapTrigger.MapData == m_forceHighlightMap);
			}
		}
	}
}
