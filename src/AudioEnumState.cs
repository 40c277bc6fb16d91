/*
 * Turns an integer index into one of the audio state names listed in AudioEnumStateData, so
 * AudioMultiState can send that name for the data's group to GlobalAudioManager. Index N picks
 * EnumStates[N] directly.
 */
using Game.GameData;
using Onyx;

/// <summary>
/// AudioEnumState holds common functionality for states driven by an enumerator.
/// </summary>
public class AudioEnumState : AudioMultiState
{
	private AudioEnumStateData m_data;
	
	/// <summary>
	/// Initialize with the specified data.
	/// </summary>
	public void Initialize(AudioEnumStateData data)
	{
		// m_data must be set before the base Initialize runs, because that call resets the index
		// to 0 and at once reads the data through IsIndexValid and GetStateName.
		m_data = data;
		Initialize();
	}
	
	/// <summary>
	/// Return whether the specified index is valid.
	/// </summary>
	protected override bool IsIndexValid(int index)
	{
		if (m_data == null || index < 0 || index >= m_data.EnumStates.Length)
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
		return m_data.EnumStates[index].AudioState;
	}
}
