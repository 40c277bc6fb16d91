/*
 * Draws a ship's name onto a mesh by asking the shared name generator to render the name into a
 * RenderTexture and assigning it as the material's main texture. The name and colour come, in
 * order of precedence, from OverrideShipGameData, then a ShipConfiguration, then plain ship game
 * data. The component follows the configuration's name, colour and display-flag events, and
 * rebuilds the texture whenever it is lost or released. The MeshRenderer is hidden through
 * AlphaControl only for the player's ship when its name should not be displayed.
 */
using Onyx;
using UnityEngine;

namespace Game
{
	public class ShipNameMesh : OnyxBehavior
	{
		public GameData.ShipGameDataReference	OverrideShipGameData;

		/// <summary>
		/// Owned by this component once the generator returns it; it is reused on later renders and
		/// released and destroyed in OnyxDestroy.
		/// </summary>
		private RenderTexture					m_namePlateRenderTexture = null;
		private ShipConfiguration				m_shipConfig = null;
		private GameData.ShipGameData			m_shipGameData = null;
		private AlphaControl					m_alphaControl = null;
		private bool							m_isPlayerShip = false;
		/// <summary>
		/// Starts true because the mesh begins visible, so the first hide for a player ship goes
		/// through and Show/Hide are not called again for a state already applied.
		/// </summary>
		private bool							m_meshShown = true;

		#region Unity Methods

		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			gameObject.layer = LayerUtility.DynamicsNoShadowLayerIndex;
			// Removing the handler before adding it keeps exactly one subscription across repeated
			// enable cycles.
			GameState.Option.OnMultiSamplesChanged -= OnMultiSamplesChanged;
			GameState.Option.OnMultiSamplesChanged += OnMultiSamplesChanged;
			if (m_shipConfig != null)
			{
				// SetShipConfiguration may already have subscribed while this was enabled, so each
				// handler is removed first to avoid delivering events twice.
				m_shipConfig.OnShipNameChanged.Unsubscribe(OnShipNameChanged);
				m_shipConfig.OnColorChanged.Unsubscribe(OnColorChanged);
				m_shipConfig.OnDisplayShipNameChanged.Unsubscribe(OnDisplayShipNameChanged);
				m_shipConfig.OnShipNameChanged.Subscribe(OnShipNameChanged);
				m_shipConfig.OnColorChanged.Subscribe(OnColorChanged);
				m_shipConfig.OnDisplayShipNameChanged.Subscribe(OnDisplayShipNameChanged);
			}
			RefreshNameVisibility();
		}

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();

			// Need to regenerate the texture when the device resets and loses the rendertexture
			if (m_namePlateRenderTexture == null || !m_namePlateRenderTexture.IsCreated())
			{
				// Also covers the first frame, when no texture exists yet, and the state right
				// after OnMultiSamplesChanged releases it.
				ApplyNamePlateRenderTexture();
			}
		}

		protected override void OnyxDisable()
		{
			base.OnyxDisable();
			if (m_shipConfig != null)
			{
				m_shipConfig.OnShipNameChanged.Unsubscribe(OnShipNameChanged);
				m_shipConfig.OnColorChanged.Unsubscribe(OnColorChanged);
				m_shipConfig.OnDisplayShipNameChanged.Unsubscribe(OnDisplayShipNameChanged);
			}
		}

		protected override void OnyxDestroy()
		{
			if (m_namePlateRenderTexture != null)
			{
				m_namePlateRenderTexture.Release();
				ResourceManager.DestroyTexture(m_namePlateRenderTexture);
			}

			GameState.Option.OnMultiSamplesChanged -= OnMultiSamplesChanged;
			base.OnyxDestroy();
		}

		private void OnMultiSamplesChanged(int value)
		{
			// Releasing the texture makes IsCreated false, so the next OnyxUpdate regenerates the
			// name plate and the generator builds it with the current multisample setting.
			if (m_namePlateRenderTexture != null && m_namePlateRenderTexture.IsCreated() )
			{
				m_namePlateRenderTexture.Release();
				m_namePlateRenderTexture.antiAliasing = value;
			}
		}
		#endregion

		#region Private Methods

		private void OnDisplayShipNameChanged(bool state)
		{
			RefreshNameVisibility();
		}

		private void OnShipNameChanged(string shipName)
		{
			RefreshNameVisibility();
		}

		private void OnColorChanged(ShipColorType colorType, Color color)
		{
			// Only the ship-name colour affects the plate, so changes to other colour slots are
			// ignored.
			if (colorType == ShipColorType.ShipName)
			{
				RefreshNameVisibility();
			}
		}

		/// <summary>
		/// The texture is rebuilt only when the name is to be shown. The mesh is hidden only for a
		/// player ship whose name is off, and every other ship keeps its mesh visible.
		/// </summary>
		public void RefreshNameVisibility()
		{
			if (ShouldDisplayName())
			{
				ApplyNamePlateRenderTexture();
			}

			AlphaControl alphaControl = GetAlphaControl();
			MeshRenderer meshRenderer = GetComponent<MeshRenderer>();

			if (m_isPlayerShip && !ShouldDisplayName())
			{
				if (m_meshShown)
				{
					alphaControl.HideMesh( meshRenderer );
					m_meshShown = false;
				}
			}
			else
			{
				if (!m_meshShown)
				{
					alphaControl.ShowMesh( meshRenderer );
					m_meshShown = true;
				}
			}
		}

		private ShipConfiguration GetShipConfig()
		{
			// When neither a configuration nor game data was ever given, this binds to the active
			// player ship. That call re-enters RefreshNameVisibility with m_shipConfig already
			// set, so the lookup does not repeat.
			if (m_shipConfig == null && m_shipGameData.IsNullOrEmpty())
			{
				SetShipConfiguration(ShipManager.Instance.GetActivePlayerShip(),
					ShipManager.Instance.GetActivePlayerShip().ShipData,
					true);
			}

			return m_shipConfig;
		}

		private AlphaControl GetAlphaControl()
		{
			if (m_alphaControl == null)
				m_alphaControl = ResourceManager.GetOrAddComponent<AlphaControl>(gameObject);
			return m_alphaControl;
		}
		#endregion

		#region Public Methods
		public void SetIsPlayerShip(bool isPlayerShip)
		{
			m_isPlayerShip = isPlayerShip;
			RefreshNameVisibility();
		}

		public void SetShipConfiguration(ShipConfiguration config, GameData.ShipGameData shipGameData, bool isPlayerShip)
		{
			// Handlers move from the old configuration to the new one, so events from a replaced
			// configuration no longer refresh this mesh.
			if (m_shipConfig != null)
			{
				m_shipConfig.OnShipNameChanged.Unsubscribe(OnShipNameChanged);
				m_shipConfig.OnColorChanged.Unsubscribe(OnColorChanged);
				m_shipConfig.OnDisplayShipNameChanged.Unsubscribe(OnDisplayShipNameChanged);
			}

			m_shipConfig = config;
			m_shipGameData = shipGameData;
			m_isPlayerShip = isPlayerShip;

			if (m_shipConfig != null)
			{
				m_shipConfig.OnShipNameChanged.Subscribe(OnShipNameChanged);
				m_shipConfig.OnColorChanged.Subscribe(OnColorChanged);
				m_shipConfig.OnDisplayShipNameChanged.Subscribe(OnDisplayShipNameChanged);
			}

			RefreshNameVisibility();
		}

		/// <summary>
		/// Follows the same precedence as GetShipName and ShouldDisplayName: override data, then
		/// configuration, then stored game data.
		/// </summary>
		private Color GetShipNameColor()
		{
			if (OverrideShipGameData.IsNullOrEmpty() == false)
			{
				return ColorUtilities.Color(OverrideShipGameData.ShipNameColor);
			}
			if (GetShipConfig() == null)
			{
				return ColorUtilities.Color(m_shipGameData.ShipNameColor);	
			}
			return GetShipConfig().ShipNameColor;
		}

		private string GetShipName()
		{
			if (OverrideShipGameData.IsNullOrEmpty() == false)
			{
				return OverrideShipGameData.GetShipName();
			}
			if (GetShipConfig() == null)
			{
				return m_shipGameData.GetShipName();
			}

			return GetShipConfig().ShipName;
		}

		private bool ShouldDisplayName()
		{
			/*We don't want the names to appear in editor mode since it Causes thing to get broken.  */
			if (!Application.isPlaying)
			{
				return false;
			}

			if (OverrideShipGameData.IsNullOrEmpty() == false)
			{
				return true;
			}
			if (GetShipConfig() == null)
			{
				// Without a configuration, the name is shown only when it differs from the ship
				// type's name.
				return m_shipGameData.GetShipName() != m_shipGameData.GetShipTypeName();
			}
			return GetShipConfig().DisplayShipName;
		}

		public void ApplyNamePlateRenderTexture()
		{
			MeshRenderer meshRenderer = GetComponent<MeshRenderer>();

			m_namePlateRenderTexture = ShipNameTextureGenerator.GenerateTexture(GetShipName(), GetShipNameColor(), m_namePlateRenderTexture);
			meshRenderer.material.mainTexture = m_namePlateRenderTexture;
			// We need to poke the renderer to render again since the RenderTexture object changed to work
			GetAlphaControl().Alpha = 1f;
			// The final alpha is 0.99, set right after 1, so the value always changes on each
			// texture swap.
			GetAlphaControl().Alpha = 0.99f;
		}
		#endregion
	}
}
