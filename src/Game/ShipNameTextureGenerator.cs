/*
 * Renders ship-name plates off screen with a single shared instance, loaded once from a prefab and
 * kept across scene loads. A TextMeshPro label is set to the given name and colour and rendered
 * once by a dedicated camera into a caller-supplied or newly created RenderTexture. Unless
 * LiveRefreshTexture is set, the object stays inactive and its camera has no target between
 * renders. A language change marks the font material for refresh, so the distress overlay is
 * reapplied on the next render.
 */
using Onyx;
using TMPro;
using UnityEngine;

namespace Game
{
	public class ShipNameTextureGenerator : OnyxBehavior
	{
		public Camera					cam						= null;
		public TextMeshPro				textMeshPro				= null;
		public Texture2D				DistressTextureOverlay	= null;
		public bool						LiveRefreshTexture		= false;

		private static ShipNameTextureGenerator NameGenerator = null;

		private bool					m_materialRefreshNeeded = true;

		#region Unity Methods
		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			StringTableManager.OnLanguageChanged += OnLanguageChanged;
			if( !LiveRefreshTexture )
			{
				// Kept inactive so the camera does not render every frame;
				// GeneratorTextureInternal switches it on only for the duration of one render.
				gameObject.SetActive(false);
			}	
		}

		private void OnLanguageChanged(Language newLanguage)
		{
			m_materialRefreshNeeded = true;
		}

		protected override void OnyxValidate()
		{
			base.OnyxValidate();
			if( !LiveRefreshTexture )
			{
				gameObject.SetActive( false );
				// Clearing the target in the editor stops the camera from keeping a reference to a
				// texture that belongs to a ShipNameMesh.
				cam.targetTexture = null;
			}
		}

		protected override void OnyxDestroy()
		{
			StringTableManager.OnLanguageChanged -= OnLanguageChanged;
			base.OnyxDestroy();
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Lazily loads the prefab on first use and caches it in the static field. Detaching it
		/// from any parent and calling DontDestroyOnLoad keep the one generator alive across scene
		/// changes.
		/// </summary>
		private static ShipNameTextureGenerator GetNameGenerator()
		{
			if( NameGenerator == null )
			{
				GameObject shipNamePrefab = ResourceManager.LoadAsset("Assets/Prefabs/Ships/ShipNameGenerator.prefab", AssetBundleHint.Ships ) as GameObject;
				NameGenerator = shipNamePrefab.GetComponent<ShipNameTextureGenerator>();
				NameGenerator.transform.parent = null;
				NameGenerator.hideFlags = HideFlags.DontSave;
				DontDestroyOnLoad( NameGenerator );
			}
			return NameGenerator;
		}
		#endregion

		#region Public Methods
		public static RenderTexture GenerateTexture(string name, Color color, RenderTexture renderTexture)
		{
			return GetNameGenerator().GeneratorTextureInternal( name, color, renderTexture );
		}

		private RenderTexture GeneratorTextureInternal(string name, Color color, RenderTexture renderTexture)
		{
			gameObject.SetActive(true);

			// A texture that was passed in but released, for example after a device reset or a
			// multisample change, is replaced by a new 1024x256 texture with no depth buffer
			// rather than reused.
			if (renderTexture == null || renderTexture.IsCreated() == false)
			{
				renderTexture = new RenderTexture
					(
						1024,
						256,
						0
					);
				renderTexture.name = "Ship Name";
				renderTexture.autoGenerateMips = true;
				renderTexture.useMipMap = true;
				renderTexture.antiAliasing = GameState.Option.MultiSamples;
			}

			// The overlay is set on the font material once, and again after each language change.
			if (m_materialRefreshNeeded)
			{
				Material fontMaterial = textMeshPro.fontMaterial;
				fontMaterial.SetTexture("_FaceTex", DistressTextureOverlay);
				fontMaterial.SetTextureScale("_FaceTex", new Vector2(0.3f, 0.3f));
				textMeshPro.fontMaterial = fontMaterial;
				m_materialRefreshNeeded = false;
			}

			textMeshPro.text = name;

			float oldAlpha = textMeshPro.alpha;
			float brightestComponent = Mathf.Max(new[] {color.r, color.g, color.b});

			// Adjust alpha depending on color brightness. El Cheapo "tonemapping".
			float renderingAlpha = 0.7f + (1f - brightestComponent) * 0.3f;

			textMeshPro.color = color;
			textMeshPro.alpha = renderingAlpha;

			cam.targetTexture = renderTexture;
			// Renders synchronously into the texture, so the texture holds the name by the time it
			// is returned.
			cam.Render();

			if (!LiveRefreshTexture) 
			{
				cam.targetTexture = null;
				gameObject.SetActive(false);
			}

			return renderTexture;
		}
		#endregion
	}
}
