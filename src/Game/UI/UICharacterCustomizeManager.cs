/*
 * The character customizer of an existing character (SelectedObject): the player's new picks of
 * colours and models stay pending until they are applied to the character's appearance. It also
 * keeps the list of player portraits found under the data folder (portraits/player), cached once
 * and shared by character creation.
 */
using System.Collections.Generic;
using System.IO;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UICharacterCustomizeManager : UISingletonHudWindow<UICharacterCustomizeManager>
	{
		public UICharacterCustomizeManager()
		{
			WindowType = Game.GameData.WindowType.CharacterCustomizer;
		}

		private static List<string> s_portraits;

		private readonly Dictionary<CharacterColorType, Color> m_pendingColors = new Dictionary<CharacterColorType, Color>();
		private readonly Dictionary<UICharacterCreationAppearanceSetter.AppearanceType, string> m_pendingVisuals = new Dictionary<UICharacterCreationAppearanceSetter.AppearanceType, string>();

		public CharacterStats SelectedObject { get; set; }

		public static bool NeedsPortraitCaching { get { return s_portraits == null; } }

		public static List<string> PortraitOptions { get { return s_portraits ?? new List<string>(); } }

		public static void LoadPortraitCache()
		{
			s_portraits = new List<string>();
			string folder = Path.Combine(Application.dataPath, "portraits", "player");
			if (Directory.Exists(folder))
			{
				string[] files = Directory.GetFiles(folder, "*.png");
				System.Array.Sort(files, System.StringComparer.OrdinalIgnoreCase);
				s_portraits.AddRange(files);
			}
		}

		public static void ClearPortraitCache()
		{
			s_portraits = null;
		}

		/// The first portrait whose file names the race and gender, or the first portrait.
		public static int GetPortraitIndexFor(Gender gender, Race race)
		{
			List<string> portraits = PortraitOptions;
			string r = race.ToString().ToLowerInvariant(), g = gender.ToString().ToLowerInvariant();
			for (int i = 0; i < portraits.Count; ++i)
			{
				string name = Path.GetFileNameWithoutExtension(portraits[i]).ToLowerInvariant();
				if (name.Contains(r) && name.Contains(g))
					return i;
			}
			return 0;
		}

		public Color GetPendingColor(CharacterColorType type)
		{
			Color color;
			return m_pendingColors.TryGetValue(type, out color) ? color : Color.white;
		}

		public void SetVisualData(UICharacterCreationAppearanceSetter.AppearanceType type, string path)
		{
			m_pendingVisuals[type] = path;
		}

		public bool IsVisualData(UICharacterCreationAppearanceSetter.AppearanceType type, string path)
		{
			string current;
			return m_pendingVisuals.TryGetValue(type, out current) && PathComparer.Instance.Equals(current, path);
		}

		protected override void Show()
		{
			base.Show();
			m_pendingColors.Clear();
			m_pendingVisuals.Clear();
		}
	}
}
