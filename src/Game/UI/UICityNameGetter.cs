/*
 * Writes the selected city's name into the attached TextMeshPro, or empties it on a null
 * selection; the label is fetched lazily, and ExecuteInEditMode lets this also run in the editor.
 */
using UnityEngine;
using Game.GameData;

namespace Game.UI
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(TMPro.TextMeshPro))]
    public class UICityNameGetter : UIParentSelectorListener<CityGameData>
    {
        private TMPro.TextMeshPro m_label;

        protected override void NotifySelectionChanged(CityGameData selection)
        {
            base.NotifySelectionChanged(selection);
            if (m_label == null)
            {
                m_label = GetComponent<TMPro.TextMeshPro>();
            }
            m_label.text = selection != null ? selection.GetName() : string.Empty;
        }
    }
}
