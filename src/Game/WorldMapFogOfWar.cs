/*
 * Keeps a world-map fog-of-war grid as a Color32 array, mirrored into a texture that is bound as a
 * global shader texture. The alpha channel holds the lasting fog, which is saved and loaded; the
 * red channel holds an immediate fog that ResetImmediateFog refills. CacheComponents takes the
 * grid size and offset from the WorldMapController bounds, and ValidateArray then builds or
 * resizes the texture at that size. RevealFog and RevealAllFog lower pixel values, and LateUpdate
 * uploads the array to the texture while a WorldMapRender exists. Save and load go through a
 * versioned binary file per scene that stores alpha only.
 */
using System.IO;
using Onyx;
using UnityEngine;

namespace Game
{
	[ExecuteInEditMode]
	public class WorldMapFogOfWar : SingletonBehavior<WorldMapFogOfWar>
	{
		Texture2D m_fogTexture;
        /// <summary>
        /// Working copy of the texture, indexed x + y * width; 255 is full fog and 0 is revealed,
        /// in both the red and alpha channels.
        /// </summary>
        Color32[] m_fogTexturePixels;

		const int FOG_OF_WAR_VERSION = 1;

		// inv = 1/fog_scale; e.g. inv=4 = 1 fog px for every 4 world px
		// NOTE: will cause issue if FogResolution != 1
		public const int FogResolution = 1;

		/// <summary>
		/// Grid size in fog pixels, copied in CacheComponents from the controller bounds with any
		/// fraction truncated.
		/// </summary>
		int m_fogArrayWidth;
		int m_fogArrayHeight;
		/// <summary>
		/// Subtracted after a world coordinate is negated and rounded, so a negated world x equal
		/// to Bounds.x maps to column 0.
		/// </summary>
		int m_fogArrayOffX;	// to prevent large negative numbers
		int m_fogArrayOffY;

		WorldMapController m_controller;

        static int s_shaderFogTexIndex = Shader.PropertyToID("_WorldMapFogTex");
        static int s_shaderFogTexSizeIndex = Shader.PropertyToID("_WorldMapFogTexSize");

		/// <summary>
		/// Gets the fog texture.
		/// </summary>
		/// <value>The fog texture.</value>
		public Texture2D FogTexture
		{
			get
			{
				ValidateArray();
				return m_fogTexture;
			}
		}

		/// <summary>
		/// Re-fetches both shader property IDs when the runtime loads.
		/// </summary>
		[RuntimeInitializeOnLoadMethod]
		static void StaticInit()
		{
			s_shaderFogTexIndex = Shader.PropertyToID("_WorldMapFogTex");
            s_shaderFogTexSizeIndex = Shader.PropertyToID("_WorldMapFogTexSize");
        }

		protected override void OnyxAwake()
		{
			base.OnyxAwake();

			// Outside play mode the grid is built and uploaded once on wake, so the fog shows in
			// the editor.
			if (!Application.isPlaying)
			{
				// only show fog preview if want
				ValidateArray();
				UpdateFogTexture();
            }
        }

		protected override void OnyxLateUpdate()
		{
			base.OnyxLateUpdate();

			// do this in LateUpdate in case we're in OnDeviceReset, which should always play well with other OnDeviceReset calls
			if (WorldMapRender.Instance)
			{
				ValidateArray();
				UpdateFogTexture();
			}
		}

        /// <summary>
        /// Does the same work as a LateUpdate pass, for callers that need the texture current right
        /// away; it does nothing without a WorldMapRender.
        /// </summary>
        public void ForceUpdate()
        {
            if (WorldMapRender.Instance)
            {
                ValidateArray();
                UpdateFogTexture();
            }
        }

        public override void CacheComponents()
		{
			base.CacheComponents();

			m_controller = GetComponent<WorldMapController>();
            // only use w/h, else we assume a tile-offset map
            m_fogArrayWidth = (int)m_controller.Bounds.width;
			m_fogArrayHeight = (int)m_controller.Bounds.height;
			m_fogArrayOffX = (int)m_controller.Bounds.x;
			m_fogArrayOffY = (int)m_controller.Bounds.y;
		}

		public void SaveFog(string sceneName)
		{
			string cur = FileUtility.CombinePath(Application.persistentDataPath, "CurrentGame");
			if (!Directory.Exists(cur))
			{
				Directory.CreateDirectory(cur);
			}

			// The path matches the one in LoadFogHelper, and the scene name is lowercased so
			// different casings share one file.
			string filename = FileUtility.CombinePath(cur, sceneName.ToLowerInvariant() + ".wmfog");

			SaveFogFile(filename);
		}

		/// <summary>
		/// Load the fog for a particular scene.
		/// </summary>
		/// <param name="sceneName">Scene name.</param>
		public void LoadFog(string sceneName)
		{
			// A missing file gives null, so the previous texture is dropped and ValidateArray
			// below creates a new full-fog one.
			m_fogTexture = LoadFogHelper(sceneName);

            if (m_fogTexture != null)
            {
                m_fogTexturePixels = m_fogTexture.GetPixels32();
            }

            // If the loaded size differs from the controller bounds, this resizes the texture and
            // refills every pixel with full fog, which drops the loaded values; a failed read
            // returns a 1x1 texture and is handled the same way.
            ValidateArray();
			FillFogEdge();
		}

		/// <summary>
		/// Helper function loading fog for any scene
		/// </summary>
		/// <returns>The scene.</returns>
		/// <param name="sceneName">Scene name.</param>
		public static Texture2D LoadFogHelper(string sceneName)
		{
			string cur = FileUtility.CombinePath(Application.persistentDataPath, "CurrentGame");
			if (!Directory.Exists(cur))
			{
				Directory.CreateDirectory(cur);
			}

			string filename = FileUtility.CombinePath(cur, sceneName.ToLowerInvariant() + ".wmfog");

			return LoadFogFile(filename);
		}

		void SaveFogFile(string filename)
		{
			BinaryWriter outfile = null;

			try
			{
				// FileMode.Create truncates any existing save.
				outfile = new BinaryWriter(File.Open(filename, FileMode.Create));
			}
			catch (System.Exception e)
			{
				Debug.LogException(e, this);
				Debug.LogError("Failed to save World Map Fog of War. See the previous error.");
			}

			if (outfile == null)
				return;

			try
			{
			// Layout: int version, int pixel count, four floats for bounds x, y, width and height,
			// int resolution, then one alpha byte per pixel; the red channel is not stored.
			outfile.Write(FOG_OF_WAR_VERSION);

			int numvals = m_fogTexturePixels.Length;
			outfile.Write(numvals);
			outfile.Write(m_controller.Bounds.x);
			outfile.Write(m_controller.Bounds.y);
			outfile.Write(m_controller.Bounds.width);
			outfile.Write(m_controller.Bounds.height);
			outfile.Write(FogResolution);

			for (int i = 0; i < numvals; ++i)
			{
				outfile.Write(m_fogTexturePixels[i].a);
			}

			}
			finally
			{
				outfile.Close();
			}
		}

		static Texture2D LoadFogFile(string filename)
		{
			BinaryReader infile = null;

			if (!File.Exists(filename))
				return null;

			try
			{
				infile = new BinaryReader(File.Open(filename, FileMode.Open, FileAccess.Read));
			}
			catch (System.Exception e)
			{
				Debug.LogException(e);
				Debug.LogError("Failed to load World Map Fog of War. See the previous error.");
			}

			// If opening failed, infile is still null, so reading the version throws into the
			// catch below, which returns a 1x1 texture.
			int version = 0;

			try
			{
				version = infile.ReadInt32();
			}
			catch
			{
				Debug.LogError("Failed to load any fog of war for world map. Returning empty map data to prevent failure!");
				if (infile != null)
					infile.Close();
				return new Texture2D(1, 1);
			}

			if (version == 1)
			{
				try
				{
				int numvals = infile.ReadInt32();
				float bx = infile.ReadSingle();
				float by = infile.ReadSingle();
				float bw = infile.ReadSingle();
				float bh = infile.ReadSingle();
                int resolution = infile.ReadInt32();

				// The grid size is rebuilt from the stored bounds, e.g. width 300.7 at resolution
				// 1 gives 300 columns.
				int fogArrayWidth = resolution * (int)bw;
				int fogArrayHeight = resolution * (int)bh;

                Texture2D fogTexture = null;
                Color32[] fogTexturePixels = null;

                // Will create if necessary
                ValidateArrayHelper(ref fogTexture, ref fogTexturePixels, fogArrayWidth, fogArrayHeight);

                for (int i = 0; i < numvals; ++i)
                {
                    byte val = infile.ReadByte();
                    // Both channels get the saved value, so the immediate fog starts out equal to
                    // the lasting fog.
                    fogTexturePixels[i] = new Color32(val, 0, 0, val);
                }

                fogTexture.SetPixels32(fogTexturePixels);
                fogTexture.Apply();

                return fogTexture;
				}
				finally
				{
					infile.Close();
				}
			}
			else
			{
				infile.Close();
				// Any version other than 1 throws after the reader is closed.
				throw new System.NotImplementedException("Can't load World Map Fog Version " + version + ".");
			}
		}
			
		void UpdateFogTexture()
		{
			// Rebuilds when the array is missing or its length no longer equals width times
			// height.
			if (m_fogTexturePixels == null || 
			    m_fogTexturePixels.Length != m_fogArrayWidth * m_fogArrayHeight)
			{
				ValidateArray();
			}

			// Apply uploads the CPU-side pixels to the GPU; without it the shader keeps showing
			// the old fog.
			m_fogTexture.SetPixels32(m_fogTexturePixels);
			m_fogTexture.Apply();
		}

        void ValidateArray()
        {
			ValidateArrayHelper(ref m_fogTexture, ref m_fogTexturePixels, m_fogArrayWidth, m_fogArrayHeight);
        }

        /// <summary>
        /// When the texture already has the requested size, the texture and array are left alone,
        /// so calling this every frame only rebinds the shader globals.
        /// </summary>
        static void ValidateArrayHelper(ref Texture2D fogTexture, ref Color32[] fogTexturePixels, int fogArrayWidth, int fogArrayHeight)
		{
			// rebuild entirely if something changed
			if (fogTexture == null ||
				fogTexture.width != fogArrayWidth ||
				fogTexture.height != fogArrayHeight)
			{
				// An existing texture is resized in place and a new one is created otherwise;
				// either way the array is replaced with full fog, so earlier values are lost.
				if (fogTexture)
				{
					// resize tex (once) to match
					fogTexture.Resize(fogArrayWidth, fogArrayHeight);
				}
				else
				{
					// create new texture
					fogTexture = new Texture2D(fogArrayWidth, fogArrayHeight);
					fogTexture.wrapMode = TextureWrapMode.Clamp;
					fogTexture.name = "GeneratedWorldMapFog";

					fogTexture.filterMode = FilterMode.Trilinear;
				}

				fogTexturePixels = new Color32[fogArrayWidth * fogArrayHeight];

				// init vals to full fog fillcolor
				for (int i = 0; i < fogTexturePixels.Length; ++i)
				{
					// Color.red converts to (255, 0, 0, 255), which is full fog in both the red
					// and alpha channels.
					fogTexturePixels[i] = Color.red;
                }

				// generate new texture & then update w/ values
				fogTexture.SetPixels32(fogTexturePixels);
				fogTexture.Apply();
			}
                
			// Bound on every call, so the shader also sees a texture created or swapped by
			// LoadFog, along with its size in texels.
			ResourceManager.SetGlobalShaderTexture(s_shaderFogTexIndex, fogTexture);
			ResourceManager.SetGlobalShaderVector(s_shaderFogTexSizeIndex,
				new Vector4(fogTexture.width, fogTexture.height));
        }

		/// <summary>
		/// Refogs only the red channel; alpha, and with it the saved fog, stays as it is, and the
		/// change shows after the next UpdateFogTexture.
		/// </summary>
		public void ResetImmediateFog()
		{
			if (m_fogTexturePixels != null)
			{
				for (int i = 0; i < m_fogTexturePixels.Length; ++i)
				{
					m_fogTexturePixels[i].r = 255;
				}
			}
		}

		public bool IsFogRevealed(Vector3 worldPosition)
		{
			ValidateArray();
			// A point counts as revealed when its alpha is below 255; points outside the grid
			// count as fogged. World z serves as the grid's y axis.
			return GetFogHelper(worldPosition.x, worldPosition.z) < 255;
		}

		public void RevealAllFog()
		{
			ValidateArray();
			for (int i = 0; i < m_fogTexturePixels.Length; ++i)
			{
				// Clears both channels, then FillFogEdge puts full alpha back on the border rows
				// and columns.
				m_fogTexturePixels[i].a = (m_fogTexturePixels[i].r =
					0); 
			}

			FillFogEdge();
		}

		/// <summary>
		/// Loops over the square of cells within fradius of the negated world position, samples the
		/// mask at each cell and lowers the fog there. E.g. worldX -20 and fradius 3 give r 3, r2 4
		/// and columns 17 to 23; column 19 samples u = (20 - 19 - 0.5) / 4 + 0.5 = 0.625 and column
		/// 20 samples 0.375, either side of the mask centre.
		/// </summary>
		public void RevealFog(float worldX, float worldY, float fradius, Texture2D mask, bool color)
		{
			ValidateArray();

			// ideally, we'd use vector math, point in line, but there's just not enough time
			float worldOffX = -1 * worldX * FogResolution;
			float worldOffY = -1 * worldY * FogResolution;

			float r = fradius * FogResolution;
			float r2 = 2.0f * r - 2.0f;

			for (float x = worldOffX - r, xMax = worldOffX + r; x <= xMax; ++x)
			{
				for (float y = worldOffY - r, yMax = worldOffY + r; y <= yMax; ++y)
				{
					int xx = (int)(x);
					int yy = (int)(y);
					

					// find uv.x by taking x, subtracting the int portion, then dividing by the fradius
					float t = 0.0f;
					{
						float u = (worldOffX - xx - 0.5f) / r2 + 0.5f;
						float v = (worldOffY - yy - 0.5f) / r2 + 0.5f;
						t = mask.GetPixelBilinear(u, v).r;
					}
					// A mask red of 1 gives fog 0 (fully revealed), while 0 leaves the fog at 255.
					RevealFogHelper(xx, yy, 1f - t, color);
				}
			}
		}

		void RevealFogHelper(int fogX, int fogY, float newFogAmt, bool color)
		{
			// The cell indices still include the grid offset, so it is removed here to get array
			// indices.
			fogX -= m_fogArrayOffX;		// remove offset
			fogY -= m_fogArrayOffY;

			// The cast truncates, e.g. 0.5 gives 127.
			byte newFogByte = (byte)(newFogAmt * 255);

			// skip if we're on an edge of the map (forcing fog to always be full)
			if (fogX < 1 || fogY < 1 || fogX >= m_fogArrayWidth - 1
				|| fogY >= m_fogArrayHeight - 1)
				return;

			int pixelId = fogX + fogY * m_fogArrayWidth;

			byte prevTexAlpha = m_fogTexturePixels[pixelId].a;
			// Each channel only ever decreases here, so overlapping reveals keep the most revealed
			// value and fog never grows back through this path.
			if (newFogByte < prevTexAlpha)
			{
				m_fogTexturePixels[pixelId].a = newFogByte;
			}

			byte prevTexColor = m_fogTexturePixels[pixelId].r;
			if (newFogByte < prevTexColor)
			{
				m_fogTexturePixels[pixelId].r = newFogByte;
			}
		}

		/// <summary>
		/// Sets alpha to 255 on the first and last row and column and leaves red as it is; the
		/// array must already be width by height, as ValidateArray ensures before each call here.
		/// </summary>
		void FillFogEdge()
		{
			for (int i = 0; i < m_fogArrayWidth; ++i)
			{
				m_fogTexturePixels[i].a = 255;
				m_fogTexturePixels[i + (m_fogArrayHeight - 1) * m_fogArrayWidth].a = 255;
			}

			for (int i = 0; i < m_fogArrayHeight; ++i)
			{
				m_fogTexturePixels[i * m_fogArrayWidth].a = 255;
				m_fogTexturePixels[(m_fogArrayWidth - 1) + i * m_fogArrayWidth].a = 255;
			}
		}

		byte GetFogHelper(float worldX, float worldY)
		{
			// At resolution 1, dividing by FogResolution here and multiplying by it inside
			// WorldToFogArrayX cancel out.
			int fogX = WorldToFogArrayX(worldX / FogResolution);
			int fogY = WorldToFogArrayY(worldY / FogResolution);

			if (fogX < 0 || fogY < 0 || fogX >= m_fogArrayWidth || fogY >= m_fogArrayHeight)
			{
				return 255;
			}

			int pixelId = fogX + fogY * m_fogArrayWidth;
            return m_fogTexturePixels[pixelId].a;
		}

		int WorldToFogArrayX(float worldX)
		{
			// Worked example: worldX -10.4 with offset 5 gives RoundToInt(10.4) - 5 = 5.
			return Mathf.RoundToInt(-worldX * FogResolution) - m_fogArrayOffX;
		}

		int WorldToFogArrayY(float worldY)
		{
			return Mathf.RoundToInt(-worldY * FogResolution) - m_fogArrayOffY;
		}

		float FogArrayToWorldX(int fogX)
		{
			// Inverse of WorldToFogArrayX at resolution 1: fogX 5 with Bounds.x 5 gives -10.
			return -(fogX + FogResolution * m_controller.Bounds.x) / FogResolution;
		}

		float FogArrayToWorldY(int fogY)
		{
			return -(fogY + FogResolution * m_controller.Bounds.y) / FogResolution;
		}	
	}
}
