using Onyx;
using Game.GameData;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	/// <summary>
	/// <see cref="Onyx.OnyxBehavior"/> that sets the text based on the player's name for a feature
	/// </summary>
	[ClassTooltip("Sets the text of the attached label to the player's name for the specified feature.")]
	[RequireComponent(typeof(TMP_Text))]
	public class UIPlayerNamedFeatureNameGetter : Onyx.OnyxBehavior
	{
		private TMP_Text m_text;

		[SerializeField]
		[Tooltip("The feature from which to get the name.")]
		private PlayerNamedFeatureGameDataReference m_feature = new PlayerNamedFeatureGameDataReference();

		/// <summary>
		/// Called when the game starts or once on the first frame.
		/// </summary>
		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_text = GetComponent<TMP_Text>();
			WorldMapGlobal.Instance.OnFeatureNameChanged.Subscribe(OnFeatureNameChanged);
		}

		/// <summary>
		/// Called when the object becomes enabled and active.
		/// </summary>
		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			UpdateLabel();
		}

		/// <summary>
		/// Called when the instance of the game object is destroyed
		/// </summary>
		protected override void OnyxDestroy()
		{
			base.OnyxDestroy();
			if (WorldMapGlobal.Instance != null)
			{
				WorldMapGlobal.Instance.OnFeatureNameChanged.UnsubscribeSafe(OnFeatureNameChanged);
			}
		}

		private void OnFeatureNameChanged(PlayerNamedFeatureGameData feature, string newName)
		{
			UpdateLabel();
		}

		private void UpdateLabel()
		{
			string name;
			if (WorldMapGlobal.Instance.TryGetFeatureName(m_feature.Data, out name))
			{
				m_text.text = name;
			}
			else
			{
				m_text.text = string.Empty;
			}
		}
	}
}
