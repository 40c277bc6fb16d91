/// <summary>
/// Plain pair of an index and a height, both set by the constructor.
/// </summary>
public class SortingElement
{
	public int m_index;
	public float m_height;

	public SortingElement(int index, float height)
	{
		m_index = index;
		m_height = height;
	}
}
