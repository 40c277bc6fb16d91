/*
 * Works like the enum-driven state but adds a slot in front: index 0 picks the data's
 * InactiveState and index N picks EnumStates[N-1], so valid indices run from 0 to
 * EnumStates.Length inclusive.
 */
using Game.GameData;
using Onyx;

/// <summary>
/// AudioWindowState holds common functionality for states driven by a window.
/// </summary>
public class AudioWindowState : AudioMultiState
{
	private AudioWindowStateData m_data;
	
	/// <summary>
	/// Initialize with the specified data.
	/// </summary>
	public void Initialize(AudioWindowStateData data)
	{
		m_data = data;
		Initialize();
	}
	
	/// <summary>
	/// Return whether the specified index is valid.
	/// </summary>
	protected override bool IsIndexValid(int index)
	{
		if (m_data == null || index < 0 || index > m_data.EnumStates.Length)
		{
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Return the group name.
	/// </summary>
	protected override string GetGroupName()
	{
		return m_data.Group;
	}
	
	/// <summary>
	/// Return the state name corresponding to the enum at the specified index.
	/// </summary>
	protected override string GetStateName(int index)
	{
		if (index == 0)
		{
			return m_data.InactiveState;
		}
		// With three EnumStates, index 3 reads EnumStates[2], and index 4 is rejected by
		// IsIndexValid before this point.
		return m_data.EnumStates[index - 1].AudioState;
	}
}
