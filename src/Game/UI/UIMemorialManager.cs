/*
 * When the window is shown, it adds one name and description per memorial in the assigned
 * container and selects the first entry. On hide, it clears the names window before the base hide,
 * so the next show does not append the same names again.
 */
using Game;
using Game.GameData;
using Onyx;
using System.Collections.Generic;
using UnityEngine;

namespace Game.UI
{
    public class UIMemorialManager : UISingletonHudWindow<UIMemorialManager>
    {
        public MemorialContainer SourceContainer;
        public UIMemorialNamesWindow NamesWindow;

        protected override void Show()
        {
            base.gameObject.SetActive(true);

            List<MemorialContainer.Memorial> Memorials = SourceContainer.m_Memorials;

            foreach(MemorialContainer.Memorial m in Memorials)
            {
                NamesWindow.AddMemorialName(m.Name, m.Description);
            }
            NamesWindow.SelectEntry(0);
        }

        protected override bool Hide(bool forced)
        {
            NamesWindow.Clear();
            return base.Hide(forced);
        }
    }
}
