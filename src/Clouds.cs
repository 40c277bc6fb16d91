/*
 * Drives global cloud-shadow shader values. Each frame it advances two scrolling offsets, one for
 * clouds and one for billows, and publishes them with scale, softness and intensity as global
 * vectors alongside the cloud texture. The w component of Game_CloudParameters0 acts as the on/off
 * flag. OnEnable publishes it first, and Update keeps it current.
 */
using UnityEngine;

public class Clouds : MonoBehaviour
{
	public bool m_enableClouds = false;
	public float m_cloudSpeed = 10.0f;
	
	public float m_cloudDirection = 0.00f; // Angle in degrees
	
	public float m_cloudScale = 500.0f; // Units per Cloud
	public float m_cloudStart = 0.5f;
	public float m_cloudBillowSpeed = 5.0f;
	public float m_cloudBillowScale = 250.0f; // Units per Billow
	public float m_cloudIntensity = 0.4f;
	public float m_cloudEdgeSoftness = 0.06f;
	public float m_cloudWaterIntensity = 0.25f;
	public float m_cloudWaterEdgeSoftness = 0.08f;
	
	public Texture2D m_cloudTexture = null;
	
	private Vector4 m_cloudOffsets = new Vector4();
	
	private int m_Game_CloudOffsets = -1;
	private int m_Game_CloudParameters0 = -1;
	private int m_Game_CloudParameters1 = -1;
	private int m_CloudTex = -1;
	
	private bool m_bCloudsReset = false;
	
	void OnEnable()
	{
		m_Game_CloudOffsets = Shader.PropertyToID("Game_CloudOffsets");
		m_Game_CloudParameters0 = Shader.PropertyToID("Game_CloudParameters0");
		m_Game_CloudParameters1 = Shader.PropertyToID("Game_CloudParameters1");
		m_CloudTex = Shader.PropertyToID("_CloudTex");

		// The w component is 1 when clouds are enabled and 0 otherwise.
		Vector4 cloudParameters0 = new Vector4(m_cloudStart, m_cloudEdgeSoftness, m_cloudWaterEdgeSoftness, !m_enableClouds ? 0.0f : 1.0f);
		Game.ResourceManager.SetGlobalShaderVector(m_Game_CloudParameters0, cloudParameters0);

		if (m_cloudTexture != null)
		{
			// Repeat wrapping lets the offsets grow without bound and still tile.
			m_cloudTexture.filterMode = FilterMode.Bilinear;
			m_cloudTexture.wrapMode = TextureWrapMode.Repeat;
		}
	}
	
	Vector2 GetVectorFromAngle(float degrees)
	{
		Vector2 result = new Vector2();
		
		result.x = Mathf.Cos(degrees * Mathf.Deg2Rad);
		result.y = Mathf.Sin(degrees * Mathf.Deg2Rad);
		
		return result;
	}
	
	void Update()
	{
		// While disabled or without a texture, w is zeroed just once; m_bCloudsReset stops the
		// write from repeating every frame.
		if (!m_enableClouds || m_cloudTexture == null)
		{
			if (!m_bCloudsReset)
			{
				// Clear out the cloud parameters so we don't lag 1 frame at startup
				Vector4 resetParameters = new Vector4(m_cloudStart, m_cloudEdgeSoftness, m_cloudWaterEdgeSoftness, 0.0f);
				Game.ResourceManager.SetGlobalShaderVector(m_Game_CloudParameters0, resetParameters);
				m_bCloudsReset = true;
			}
			return;
		}
		
		// Calculate the speed
		float timeScale = Time.deltaTime / 20f;
		float cloudTime = (timeScale) * m_cloudSpeed;
		float billowTime = (timeScale) * m_cloudBillowSpeed;
		
		// Setup the offsets so that the cloud and the billow travel together
		float cloudAspectOffsetRads = Mathf.Atan(m_cloudBillowSpeed / m_cloudSpeed);
		Vector2 cloudDirection = GetVectorFromAngle(m_cloudDirection + (cloudAspectOffsetRads * Mathf.Rad2Deg));
		Vector2 billowDirection = GetVectorFromAngle(m_cloudDirection + (cloudAspectOffsetRads * Mathf.Rad2Deg) - 90.0f);
		// The offsets only ever accumulate and are never reset.
		m_cloudOffsets.x += cloudDirection.x * cloudTime;
		m_cloudOffsets.y += cloudDirection.y * cloudTime;
		m_cloudOffsets.z += billowDirection.x * billowTime;
		m_cloudOffsets.w += billowDirection.y * billowTime;
		
		Vector4 cloudParameters0 = new Vector4(m_cloudStart, m_cloudEdgeSoftness, m_cloudWaterEdgeSoftness, 1.0f);
		// Scales are sent as reciprocals, so 500 units per cloud becomes 0.002.
		Vector4 cloudParameters1 = new Vector4(1.0f / m_cloudScale, 1.0f / m_cloudBillowScale, m_cloudIntensity, m_cloudWaterIntensity);
		Game.ResourceManager.SetGlobalShaderVector(m_Game_CloudOffsets, m_cloudOffsets);
		Game.ResourceManager.SetGlobalShaderVector(m_Game_CloudParameters0, cloudParameters0);
		Game.ResourceManager.SetGlobalShaderVector(m_Game_CloudParameters1, cloudParameters1);
		
		// Bind Cloud Texture for Uniform Definition
		Game.ResourceManager.SetGlobalShaderTexture(m_CloudTex, m_cloudTexture);
		
		// Re-arms the one-shot reset for the next time clouds are turned off.
		m_bCloudsReset = false;
	}
}
