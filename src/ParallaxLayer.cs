/*
 * One scrolling layer driven by ParallaxManager. It remembers its start position and pins its
 * height to m_depth. It then offsets itself by the camera's ground-plane movement, scaled by its
 * own scroll rates. On wake it moves its direct children onto the background parallax or
 * foreground render layer.
 */
using UnityEngine;
using Game;

public class ParallaxLayer : MonoBehaviour 
{
	private enum ParallaxLayerType
	{
		Background,
		Foreground,
		None
	}
	
	[SerializeField] private float m_depth = 0;
	[SerializeField] private ParallaxLayerType m_parallaxLayerType = ParallaxLayerType.Background;
	
	[SerializeField] private float m_horizontalScrollRate = 1;
	[SerializeField] private float m_verticalScrollRate = 1;
	
	[SerializeField] private bool m_startVisible = true;
	public bool StartVisible
	{
		get
		{
			return m_startVisible;
		}
	}
	
	private bool m_foldout = false;
	public bool Foldout
	{
		get { return m_foldout; }
		set { m_foldout = value; }
	}
	
	private Vector3 m_originPosition = new Vector3();
	
	void Awake() 
	{
		// The height is set to the depth before the origin is captured, so all later offsets are
		// relative to that height.
		transform.position = new Vector3(transform.position.x, m_depth, transform.position.z);		
		m_originPosition = transform.position;		
		
		for (int j = 0; j < transform.childCount; ++j)
		{
			Transform childTrans = transform.GetChild(j);
			switch (m_parallaxLayerType)
			{
				case ParallaxLayerType.Background:
					childTrans.gameObject.layer = LayerUtility.BackgroundParallaxLayerIndex;
					break;
				case ParallaxLayerType.Foreground:
					childTrans.gameObject.layer = LayerUtility.ForegroundLayerIndex;
					break; 
				default:
					break;
			}
		}
	}
	
	public void UpdatePosition(Vector3 horizontalOffset, Vector3 verticalOffset)
	{
		// A rate of 1 follows the camera's ground point and 0 stays fixed; with rate 0.5, an
		// offset of (4,0,0) shifts the layer 2 units.
		transform.position = m_originPosition + m_horizontalScrollRate * horizontalOffset + m_verticalScrollRate * verticalOffset;
		
		Vector3 v = transform.position;
		if(v.y != m_depth)
		{
			// Offsets can carry a y component, so the height is forced back to m_depth.
			transform.position = new Vector3(transform.position.x, m_depth, transform.position.z);
		}
	}
	
	/// <summary>
	/// m_startVisible also serves as the current visibility, so repeated calls with the same value
	/// do nothing.
	/// </summary>
	public void SetVisibility(bool visible)
	{
		if(m_startVisible != visible)
		{
			gameObject.SetActive(visible);
			m_startVisible = visible;
		}
	}
}
