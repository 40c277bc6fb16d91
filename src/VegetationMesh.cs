/*
 * Builds a grid mesh of rows by columns quads for the material's _MainTex image, turned to face
 * the main camera horizontally and scaled by texture size, per-level texel width and text
 * metadata. Rebuild parses the metadata, pushes height and scale into the material and lays out
 * vertices. It can slide vertices along the view direction to match a downsampled depth texture,
 * and it drops quads whose phase texture is transparent at all four corners. The sorting and slope
 * helpers share a flat position array indexed x + y * columnCount.
 */
using System.Collections.Generic;
using UnityEngine;
using Onyx;

[RequireComponent(typeof(MeshCollider))]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(Material))]
public class VegetationMesh : MonoBehaviour
{
	public int rows = 1;
	public int columns = 1;
	public float slopeBiasX = 0.05f;
	public float slopeBiasY = 0.1f;
	public bool sharedVertices;
	/// <summary>
	/// When set, Rebuild reads _DepthTex and displaces vertices by it.
	/// </summary>
	public bool create3DMesh;
	[Space(10)]
	public TextAsset m_metaData = null;
	[Space(10)]
	public int m_originPixelOffsetX = 0;
	public int m_originPixelOffsetY = 0;

	Light m_directionalLight = null;


	// data derived from metadata
	private int m_bottomRow = 0;
	private float m_height = 0.0f;
	/// <summary>
	/// World width of one texel when no LevelInfo exists; ParseMetadata replaces it otherwise.
	/// </summary>
	private float m_texelWidth = 0.015625f * 5.0f;


	public void Rebuild()
    {
			MeshFilter meshFilter =  GetComponent<MeshFilter>();
			if (meshFilter == null) {
				Debug.LogError("MeshFilter not found!");
				return;
			}

				//
				// Calc slope bias direction
				//
			
			Vector3 viewDir = new Vector3(0.0f, 0.0f, 0.0f);
			Vector3 viewDirH = new Vector3(0.0f, 0.0f, 0.0f);
		Camera mainCamera = Onyx.OnyxMainCamera.MainCamera;
			if (mainCamera != null) {
				// Camera forward (0, -0.6, 0.8) gives viewDirH (0, 0, 0.8) and viewDir (0, -0.6,
				// 0.8), the forward direction in the mesh's frame once it faces viewDirH.
				Vector3 cameraUp = mainCamera.transform.forward ;
				viewDirH = cameraUp;
				viewDirH.y = 0.0f;
				viewDir.y = cameraUp.y;
				cameraUp.y = 0.0f;
				viewDir.z = cameraUp.magnitude;
			}

			Quaternion rot = new Quaternion();
			rot.SetLookRotation(viewDirH);
			gameObject.transform.rotation = rot;

			Vector3 sideVec = new Vector3(1,0,0);
			Vector3 debugCross = Vector3.Cross(viewDir, sideVec);
			debugCross.Normalize();
			
			// For a unit viewDir this reduces to 1 / viewDir.z: viewDir (0, -0.6, 0.8) gives cross
			// (0, 0.8, 0.6), yCalc 0.75 and sbX = 0.8 + 0.6 * 0.75 = 1.25.
			float yCalc = debugCross.z / viewDir.z;
			float sbX = debugCross.y + (-viewDir.y * yCalc);
			
			//
			// Setup grid dimensions
			//
			
			Material mat = gameObject.GetComponent<MeshRenderer>().sharedMaterial;
			
			// Build Mesh 
			Texture2D bladeTexture = (mat != null) ? mat.GetTexture("_MainTex") as Texture2D : null;
			Texture2D phaseTexture = (mat != null) ? mat.GetTexture("_PhaseTex") as Texture2D : null;
			Texture2D heightTexture = ((mat != null) && create3DMesh ) ? mat.GetTexture("_DepthTex") as Texture2D : null;
			
			// We need to set the grid dimensions to power of 2 because two of the textures are 512x512
			//	and we need to do some pixel analysis at the same resolution as the phase texture. 
			float textureWidth = 256;
			float textureHeight = 256;
			float textureAspect = 1.0f;
			if (bladeTexture != null) {
				textureWidth = bladeTexture.width;
				textureHeight = bladeTexture.height;
				textureAspect = textureHeight/textureWidth;
			}
			
			// Each axis needs one more vertex than quads: rows = 2, columns = 3 give 3 * 4 = 12
			// vertices and 36 triangle indices.
			int adjustedRowCount = rows + 1;
			int adjustedColumnCount = columns + 1;
			
			Vector3[] vertices = new Vector3[adjustedRowCount * adjustedColumnCount];
			Vector2[] uvs = new Vector2[adjustedRowCount * adjustedColumnCount];
			// Sized for every quad; when quads are skipped, the unfilled tail stays zero and forms
			// degenerate triangles on vertex 0.
			int[] triangles = new int[6 * rows * columns];
			
			float rowFac = 1.0f / rows ;
			float fColumnFac = 1.0f / columns;
			float yFac = (1.0f / rows) * textureAspect;
			float xFac = 1.0f / columns;

			//
			// Pixel Offsets for Blade Painting
			//
			float yOffset = 0;
			float xOffset = -0.5f;


			//
			// Calculate the texels width (in world space) from tile and total texture dimensions
			//
			

			int vIndex = 0;

			// Must run before the scaling below, which reads m_texelWidth and m_bottomRow, and
			// before SetMaterialData so _Height gets the fresh value.
			ParseMetadata();
			SetMaterialData(mat);

			// new code dervied at runtime
			xFac *= m_texelWidth * textureWidth;
			xOffset *= xFac * columns;
			yOffset -= (m_bottomRow + m_originPixelOffsetY) * m_texelWidth;
			yFac *= m_texelWidth * textureHeight;

			//
			// Generate positions for vertices
			//

			Color32[] heights = new Color32[1];
			float minHeight = 0;
			float maxHeight = 0;
			if (heightTexture != null) 
			{
				// reduce by 3, because we want the same resolution as the phase texture (sort of)
				ReduceHeightTextureToArray(heightTexture, 3, ref heights);
				GetMinMaxHeight(ref heights, out minHeight, out maxHeight);
			}
			
			for (int i = 0; i < adjustedRowCount; i++)
			{
				for (int j = 0; j < adjustedColumnCount; j++)
				{
					Vector2 uvVal = new Vector2 (fColumnFac * j, rowFac * i);
					uvs [i * adjustedColumnCount + j] = uvVal;

					Vector3 posVal = new Vector3(xOffset + xFac * j, yOffset + yFac * i * sbX, 0 );
					
					// apply height texture to z
					if (heightTexture != null) 
					{
						int texWidth  = heightTexture.width >> 3;
						int texHeight = heightTexture.height >> 3;
						posVal = GetOffsetPosition(posVal, uvVal, viewDir, ref heights, texWidth, texHeight, minHeight, maxHeight);
					}
					
					vertices[i * adjustedColumnCount + j] = posVal;
					
					// generate blade enabled/disabled flag
					bool blade_enabled = true;
					// A quad is kept if any of its four corners has non-zero alpha; checking stops
					// at the first such corner, and corners are read at blade-texture pixel
					// coordinates.
					if (phaseTexture != null)
					{
						Color texVal = phaseTexture.GetPixel((int)(uvVal.x * textureWidth), (int)(uvVal.y * textureHeight) );
						if (texVal.a == 0)
						{
							Color texVal2 = phaseTexture.GetPixel((int)((uvVal.x + fColumnFac) * textureWidth), (int)(uvVal.y * textureHeight) );
							if (texVal2.a == 0)
							{
								Color texVal3 = phaseTexture.GetPixel((int)((uvVal.x + fColumnFac) * textureWidth), (int)((uvVal.y + rowFac) * textureHeight) );
								if (texVal3.a == 0)
								{
									Color texVal4 = phaseTexture.GetPixel((int)(uvVal.x * textureWidth), (int)((uvVal.y + rowFac) * textureHeight) );
									blade_enabled = (texVal4.a != 0);
								}
							}
						}
					}

					if ((i < rows)  && (j < columns))
					{
										
						if (blade_enabled == true)
						{
							// With 3 vertices per row, cell (0, 0) uses 0, 1, 4, 3, forming
							// triangles (0, 3, 4) and (0, 4, 1).
							int vert0 = i * adjustedColumnCount + j;
							int vert1 = vert0 + 1;
							int vert2 = (i + 1) * adjustedColumnCount + j + 1;
							int vert3 = vert2 - 1;
							
							triangles[vIndex] =   vert0;
							triangles[vIndex+1] = vert3;
							triangles[vIndex+2] = vert2;
							triangles[vIndex+3] = vert0;
							triangles[vIndex+4] = vert2;
							triangles[vIndex+5] = vert1;
							vIndex += 6;
						}
					}
				}
			}
			
			//
			// Create mesh 
			//
			
			Mesh mesh = meshFilter.sharedMesh;
			
			if (mesh == null) {
				meshFilter.mesh = new Mesh();
				mesh = meshFilter.sharedMesh;
			}
			
			// Clearing first drops the old triangles, so assigning fewer vertices cannot leave
			// indices out of range.
			mesh.Clear();
			
			mesh.vertices = vertices;
			mesh.triangles = triangles;
			mesh.uv = uvs;
			mesh.RecalculateNormals();
			mesh.RecalculateBounds();
	}

	void Start()
	{
		//
		// Find directional lights in current scene
		//
		m_directionalLight = GameRender.FindSceneDirectionalLight();
		if( null == m_directionalLight )
		{
			Debug.LogWarning( "DynamicShadowBuffer::Start() - failed to find directional light in scene" );
		}
		
		
	}

	/// <summary>
	/// Rounds each dimension up to a power of two by copying the top set bit into all lower bits:
	/// 300 becomes 299, then 511, then 512; 256 stays 256, and 0 wraps round to 0.
	/// </summary>
	Vector2 GetPowerOf2Size (Vector2 inSize)
	{

		uint w = (uint)inSize.x;
		uint h = (uint)inSize.y;


		w--;
		w |= w >> 1;
		w |= w >> 2;
		w |= w >> 4;
		w |= w >> 8;
		w |= w >> 16;
		w++;

		h--;
		h |= h >> 1;
		h |= h >> 2;
		h |= h >> 4;
		h |= h >> 8;
		h |= h >> 16;
		h++;

		Vector2 outVal = new Vector2(w, h);
		return outVal;
	}

	/// <summary>
	/// Each pass halves width and height, keeping from each 2x2 block the pixel with the largest
	/// height (ties keep the earlier one), so three passes turn 512x512 into 64x64. Dimensions need
	/// to stay even on every pass for the block indexing to line up.
	/// </summary>
	void ReduceHeightTextureToArray(Texture2D inTex, int reductionCount, ref Color32[] outPixels)
	{
		int width = inTex.width; 
		int height = inTex.height;
		Color32[] pixels = inTex.GetPixels32();

		for (int j = 0; j < reductionCount; j++)
		{
			if (j != 0)
			{
				pixels = outPixels;
			}

			outPixels = new Color32[width * height / 4];
			for (int i = 0; i < height; i = i + 2)
			{
				for (int k = 0; k < width; k = k + 2)
				{
					int index = k + i * width;
					int index1 = index + 1;
					int index2 = index + width;
					int index3 = index2 + 1;

					// determine heights of corresponding pixels
					int height0 = pixels[index].a * 255 + pixels[index].g;
					int height1 = pixels[index1].a * 255 + pixels[index1].g;
					int height2 = pixels[index2].a * 255 + pixels[index2].g;
					int height3 = pixels[index3].a * 255 + pixels[index3].g;

					// Even input row i lands in output row i/2 of width width/2, giving offset i *
					// width / 4.
					int outIndex = (k / 2) + (i * width / 4);

					// find tallest pixel 
					outPixels[outIndex] = pixels[index];
					int tallest = height0;
					if (height1 > tallest) {
						outPixels[outIndex] = pixels[index1];
						tallest = height1;
					}
					if (height2 > tallest) {
						outPixels[outIndex] = pixels[index2];
						tallest = height2;
					}
					if (height3 > tallest) {
						outPixels[outIndex] = pixels[index3];
					}

				}

			}
			width = width / 2;
			height = height / 2;
		}
	}

	float GetPixelHeight(Color32 pixel)
	{
		return pixel.a / 255.0f + pixel.g / 255.0f/255.0f;
	}

	void GetMinMaxHeight(ref Color32[] pixels, out float minHeight, out float maxHeight)
	{
		// Find the second shortest blade and the tallest blade and record their heights.
		float minHeightVal0 = float.MaxValue;
		float minHeightVal1 = float.MaxValue;
		float maxHeightVal0 = float.MinValue;
		
		int pixelLength = pixels.Length;
		for (int i =0; i <pixelLength; i++)
		{
			float pixHeight = GetPixelHeight(pixels[i]);
			// Because of <=, a repeated lowest value also fills the second slot: heights 0.1, 0.1,
			// 0.5 give min 0.1 and max 0.5.
			if (pixHeight <= minHeightVal0)
			{
				minHeightVal1 = minHeightVal0;
				minHeightVal0 = pixHeight;
			} else if (pixHeight < minHeightVal1) {
				minHeightVal1 = pixHeight;
			}
			if (pixHeight > maxHeightVal0)
				maxHeightVal0 = pixHeight;
		}
		
		minHeight = minHeightVal1;
		maxHeight = maxHeightVal0;
	}

	Vector3 GetOffsetPosition(Vector3 startPosition,  Vector2 uv, Vector3 viewDir, 
		ref Color32[] heights, int bufferWidth, int bufferHeight, float minHeight, float maxHeight)
	{
		int xVal = Mathf.Min((int) (uv.x * bufferWidth ), bufferWidth - 1);
		int yVal = Mathf.Min((int) (uv.y * bufferHeight ), bufferHeight - 1);
		float heightVal = GetPixelHeight(heights[xVal + yVal * bufferWidth]);
		
		heightVal = Mathf.Clamp01( (heightVal - minHeight) / (maxHeight - minHeight) );
		// Slides the vertex along viewDir until its y equals the normalised height: start y 2,
		// height 0.5, viewDir.y -0.6 give t = 2.5 and y = 0.5.
		float tVal = (heightVal - startPosition.y) / viewDir.y;
		
		return  (startPosition + (viewDir * tVal));
	}
	
	private enum SORT_TYPE { SORT_ROWS, SORT_COLUMNS }
	
	/// <summary>
	/// Collects (index, y) for one row (sortIndex is the row) or one column, sorted from highest y
	/// to lowest.
	/// </summary>
	List<SortingElement> CreateSortingList(ref Vector3[] pos, SORT_TYPE sortType, int sortIndex, int rowCount, int columnCount)
	{
		List<SortingElement> sortingList = new List<SortingElement>();
		
		if (sortType == SORT_TYPE.SORT_ROWS )
		{
			for (int i = 0; i < columnCount; i++)
			{
				sortingList.Add(new SortingElement(i, pos[i + (sortIndex * columnCount)].y));				
			}
			
		} else {			
			for (int j = 0; j < rowCount; j++)
			{
				sortingList.Add(new SortingElement(j, pos[sortIndex + (j * columnCount)].y));				
			}
		}
		
		sortingList.Sort(
        delegate(SortingElement a, SortingElement b)
        {
            return b.m_height.CompareTo(a.m_height);
        }
		);
		
		return sortingList;
	}
	
	float GetAdjustedNodeHeight(ref Vector3[] pos, int x, int y, int columnCount, float last_real_height, 
	                                      float slopeBias, Vector3 viewDir)
	{
		float real_pos = pos[x + (y * columnCount)].y;
		// Keeps a node at most slopeBias below the previous height by sliding it along viewDir:
		// last 1.0, bias 0.1, node 0.7 moves to 0.9. The returned height feeds the next
		// comparison.
		if (real_pos < last_real_height - slopeBias)
		{
			float slopeBiasHeight = last_real_height - slopeBias;
			float slopeV = (slopeBiasHeight - real_pos) / viewDir.y;
			
			pos[x + (y * columnCount)] += (viewDir * slopeV);
			real_pos = slopeBiasHeight;
		}
		return real_pos;
	}
	
	void AdjustNodeSlope(ref Vector3[] pos, int x, int y, float minHeight, 
	                                  int rowCount, int columnCount, Vector3 viewDir)
	{		
		// Coordinates outside the grid are ignored.
		if ((x >= 0) && (x < columnCount) && (y >= 0) && (y < rowCount))
		{
			float real_pos = pos[x + (y * columnCount)].y;
			
			if (real_pos < minHeight)
			{				
				float slopeV = (minHeight - real_pos) / viewDir.y;				
				pos[x + (y * columnCount)] += (viewDir * slopeV);
			}
		}
		
	}

	void ParseMetadata()
	{
		if (m_metaData != null) {
			char[] delimiters = new char[] {' ', ':', '\r', '\n'};
			// Tokens alternate tag and value: "total_height: 250" and "bottom_row: 3" give
			// m_height 2.5 and m_bottomRow 3. Unknown tags and a lone trailing token are ignored.
			string[] lines = m_metaData.text.Split(delimiters, System.StringSplitOptions.RemoveEmptyEntries );
			int len = lines.Length;
			for (int t = 0; t < len-1; t+=2)
			{			
				string tag = lines[t];
				string val = lines[t+1];			
				if (tag.Equals("total_height")) {
					m_height = FloatUtils.ParseInvariant( val);
				} else if (tag.Equals("bottom_row")) {
					m_bottomRow = IntUtils.ParseInvariant( val );
				}
			}
			
			m_height *= 0.01f; // assumes subtexels instead of subpixels
		} else {
			Debug.LogError("VegetationMesh::ParseMetadata() Object meta data not found!");
		}

		LevelInfo info = LevelInfo.Instance;
		if( info != null ) {
			// This reduces to backgroundQuadWidth / m_TotalTexWidth: 20 units over 256 texels
			// gives 0.078125.
			float numTiles = info.m_TotalTexWidth / (float)info.m_TileWidth;
			m_texelWidth = (info.m_backgroundQuadWidth / (info.m_TileWidth * numTiles));// original fixed value 0.015625f * 5.0f;
		} else {
			Debug.LogError("VegetationMesh::ParseMetadata() Level meta data not found!");
		}
	}

	void SetMaterialData(Material material)
	{
		if (material != null) {
			material.SetFloat( "_Height", m_height );
			material.SetFloat( "_Scale", gameObject.transform.localScale.y );
		}
		else {
			Debug.LogError("VegetationMesh::SetMaterialData() Material not found!");
		}
		
	}
}
