/*
 * Builds a single camera-facing quad for a sprite billboard. Rebuild turns the object to face the
 * main camera's horizontal direction. It reads the sprite's height and bottom row from the
 * metadata text, takes the texel size from LevelInfo, and pushes height and scale into the
 * material. The quad is then sized from the texture's pixel dimensions times the texel size. Its
 * bottom sits below the origin by the bottom row plus the pixel offset, and its height is
 * stretched to make up for the camera's tilt.
 */
using UnityEngine;
using System;
using Game;
using Onyx;

[RequireComponent(typeof(MeshCollider))]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(Material))]
public class BillboardMesh : MonoBehaviour
{
	private enum SORT_TYPE
	{
		SORT_ROWS = 0,
		SORT_COLUMNS
	};
	
	public TextAsset m_metaData;
	[Space(10)]
	public int m_originPixelOffsetX = 0;
	public int m_originPixelOffsetY = 0;
	
	private Light m_directionalLight = null;
	private int m_bottomRow;
	private float m_height;
	/// <summary>
	/// World units per texture pixel; keeps this value when no LevelInfo is present.
	/// </summary>
	private float m_texelWidth = 0.078125f;

	public void Rebuild()
	{
		MeshFilter mf = GetComponent<MeshFilter>();
		if(mf == null)
		{
			Debug.LogError("MeshFilter not found!");
			return;
		}
		
		// up receives the camera's view tilt as (0, forward.y, horizontal length) in the quad's
		// local frame.
		Vector3 up = new Vector3(0.0f, 0.0f, 0.0f);
		Vector3 forward = new Vector3(0.0f, 0.0f, 0.0f);
		
		Camera mainCamera = OnyxMainCamera.MainCamera;
		if(mainCamera != null)
		{
			Vector3 CameraForward = mainCamera.transform.forward;
			forward = CameraForward;
			forward.y = 0;
			up.y = CameraForward.y;
			CameraForward.y = 0;
			up.z = CameraForward.magnitude;
		}
		
		Quaternion rot = new Quaternion();
		// Only the flattened forward is used, so the quad stays upright and turns only about the
		// vertical axis.
		rot.SetLookRotation(forward);
		gameObject.transform.rotation = rot;
		
		Vector3 left = new Vector3(1.0f, 0.0f, 0.0f);
		Vector3 normal = Vector3.Cross(up, left);
		normal.Normalize();
		// For a unit up, screenUpY works out to 1 / up.z, the stretch that vertical edges need
		// under a downward-looking camera; a 45 degree pitch gives about 1.414.
		float screenUpY = 1.0f;
		if (up.z > 0.0f)
		{
			float normalScale = normal.z / up.z;
			screenUpY = normal.y + -up.y * normalScale;
		}
			
		MeshRenderer meshRenderer = gameObject.GetComponent<MeshRenderer>();
		Material material = meshRenderer.sharedMaterial;
		Texture2D texture = material != null ? material.GetTexture("_MainTex") as Texture2D : null;

		// Without a texture, the quad is sized as if the texture were 256 by 256 pixels.
		float textureWidth = 256.0f;
		float textureHeight = 256.0f;
		if(texture != null)
		{
			textureWidth = texture.width;
			textureHeight = texture.height;
		}
			
		// A grid of one cell gives four vertices and two triangles.
		int countX = 1;
		int countY = 1;
			
		int rowCountPlusOne = countX + 1;
		int colCountPlusOne = countY + 1;
			
		Vector3[] vertices = new Vector3[rowCountPlusOne * colCountPlusOne];
		Vector2[] uv = new Vector2[rowCountPlusOne * colCountPlusOne];

		int[] triangles = new int[6 * countX * countY];

		float xScale = 1.0f / countX;
		float yScale = 1.0f / countY;

		float tu = 1.0f/ countX;
		float tv = 1.0f/ countY;

		float bo = 0;
		float lo = -0.50f;

		int index = 0;
		
		ParseMetadata();
		SetMaterialData(material);
		
		// Width is the texture width in pixels times the texel size, and lo centres it on the
		// origin; 256 pixels at 0.078125 give 20 units, from -10 to 10.
		tv *= m_texelWidth * textureWidth;
		lo *= tv;
		// Lowers the bottom edge by bottom_row plus the Y pixel offset, measured in texels.
		bo -= (m_bottomRow + (float)m_originPixelOffsetY) * m_texelWidth;
			
		tu *= m_texelWidth * textureHeight;
			
		for (int i = 0; i < rowCountPlusOne; i++)
		{
			for (int j = 0; j < colCountPlusOne; j++)
			{
				Vector2 xy = new Vector2(yScale * j, xScale * i);
				uv[i * colCountPlusOne + j] = xy;

				// Vertical positions are also multiplied by screenUpY.
				Vector3 vert = new Vector3(lo + tv * j, bo + tu * i * screenUpY, 0.0f);
				vertices[i * colCountPlusOne + j] = vert;

				if (i < countX && j < countY)
				{
					int LL = i * colCountPlusOne + j;
					int LR = LL + 1;
					int UR = (i + 1) * colCountPlusOne + j + 1;
					int UL = UR - 1;

					// Each cell is split into two triangles along its lower-left to upper-right
					// diagonal.
					triangles[index] = LL;
					triangles[index + 1] = UL;
					triangles[index + 2] = UR;

					triangles[index + 3] = LL;
					triangles[index + 4] = UR;
					triangles[index + 5] = LR;

					index += 6;
				}
			}
		}
			
		Mesh mesh = mf.sharedMesh;

		if (mesh == null)
		{
			// Assigning mf.mesh and then reading sharedMesh yields the same new mesh, which later
			// rebuilds clear and reuse.
			mf.mesh = new Mesh();
			mesh = mf.sharedMesh;
		}

		mesh.Clear();
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.uv = uv;

		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
	}

	void Start() 
	{
		m_directionalLight = GameRender.FindSceneDirectionalLight();
		if (null == m_directionalLight)
		{
			Debug.LogWarning("BillboardMesh::Start() - failed to find directional light in scene");
		}
	}
	
	void ParseMetadata()
	{
		if(m_metaData != null)
		{
			char[] delimiterChars = {' ', ':', '\r', '\n' };
			// The text is read as alternating key and value tokens split on spaces, colons and
			// line breaks; "total_height: 180" gives the key total_height and the value 180.
			string[] values = m_metaData.text.Split(delimiterChars, System.StringSplitOptions.RemoveEmptyEntries);
			
			int numValues = values.Length;
			for(int index = 0; index < numValues - 1; index += 2)
			{
				string key = values[index];
				string value = values[index + 1];
				
				if (key.Equals("total_height"))
				{
					m_height = FloatUtils.ParseInvariant(value);

				}
				else if(key.Equals("bottom_row"))
				{
					m_bottomRow = IntUtils.ParseInvariant(value);
				}
			}
			
			// Centimetres become metres, so 180 becomes 1.8; unknown keys are ignored and a
			// trailing unpaired token is skipped.
			m_height *= 0.01f;//convert cm to meters
		}
		else
		{
			Debug.LogError("BillboardMesh::ParseMetadata() Object meta data not found!");
		}
		
		LevelInfo levelInfo = SingletonBehavior<LevelInfo>.Instance;
		if(levelInfo != null)
		{
			float atlasWidth = levelInfo.m_TotalTexWidth / (float)levelInfo.m_TileWidth;
			// Tile width times tiles per row equals the total texture width, so the texel size is
			// the background quad width divided by the total texture width.
			m_texelWidth = (levelInfo.m_backgroundQuadWidth / (levelInfo.m_TileWidth * atlasWidth));
		}
		else
		{
			Debug.LogError("BillboardMesh::ParseMetadata() Level meta data not found!");
		}
	}
	
	void SetMaterialData(Material material)
	{
		if(material != null)
		{
			material.SetFloat("_Height", m_height);
			// _Scale carries the object's local y scale.
			material.SetFloat("_Scale", gameObject.transform.localScale.y);
		}
		else
		{
			Debug.LogError("BillboardMesh::SetMaterialData() Material not found!");
		}
	}
}
