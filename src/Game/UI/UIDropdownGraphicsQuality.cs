/*
 * Loads every graphics quality data object into a sorted list, gives them to the sibling dropdown
 * as its options, and rebuilds them whenever game data reloads. SetSelectedItem selects the first
 * entry the game mode reports as its quality, or clears the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
[ClassTooltip("Populates the attached dropdown with all available graphics quality settings.")]
[RequireComponent(typeof(UIDropdownMenu))]
public class UIDropdownGraphicsQuality : OnyxBehavior
{
    private UIDropdownMenu m_dropdown;
    private List<GraphicsQualityGameData> m_graphicsQualitySettings;

    /// <summary>
    /// Looks up the required sibling UIDropdownMenu on first use and caches it for later calls.
    /// </summary>
    public UIDropdownMenu Dropdown
    {
        get
        {
            if (m_dropdown == null)
            {
                m_dropdown = GetComponent<UIDropdownMenu>();
            }
            return m_dropdown;
        }
    }

    protected override void OnyxAwake()
    {
        base.OnyxAwake();

        // Reload settings when data is reloaded
        ResourceManager.OnGameDataReloaded.Subscribe(OnGameDataReloaded);

        ReloadSettings();
    }

    protected override void OnyxDestroy()
    {
        base.OnyxDestroy();

        // Unsubscribes so the static event no longer calls into this destroyed behaviour.
        ResourceManager.OnGameDataReloaded.UnsubscribeSafe(OnGameDataReloaded);
    }

    private void OnGameDataReloaded(string filename)
    {
        ReloadSettings();
    }

    private void ReloadSettings()
    {
        // A fresh list replaces the old one, so a reload never keeps stale entries.
        m_graphicsQualitySettings = new List<GraphicsQualityGameData>();
        ResourceManager.GetGameDataObjects(m_graphicsQualitySettings);
        m_graphicsQualitySettings.Sort();

        Dropdown.Options = m_graphicsQualitySettings.Cast<object>().ToArray();
        Dropdown.UnknownItemText = "—";
    }

    public void SetSelectedItem(GameMode gameMode)
    {
        // Covers calls made before OnyxAwake has built the list.
        if (m_graphicsQualitySettings == null)
        {
            ReloadSettings();
        }

        foreach (var settings in m_graphicsQualitySettings)
        {
            if (gameMode.IsGraphicsQuality(settings))
            {
                Dropdown.SelectedItem = settings;
                return;
            }
        }

        // No matching preset clears the selection.
        Dropdown.SelectedItem = null;
    }
}
}
