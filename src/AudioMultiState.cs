/*
 * Keeps the current index for one audio state group and sends the matching state name to
 * GlobalAudioManager only when the index changes. Subclasses supply the index check, the group
 * name and the state name.
 */
using Onyx;

/// <summary>
/// AudioMultiState holds common functionality for states driven by an enumerator.
/// </summary>
public abstract class AudioMultiState
{
	private int m_enumIndex;
	
	protected abstract bool IsIndexValid(int index);
	protected abstract string GetGroupName();
	protected abstract string GetStateName(int index);
	
	protected void Initialize()
	{
		m_enumIndex = 0;
		UpdateWWiseState();
	}
	
	public void Update(int enumIndex)
	{
		if (m_enumIndex != enumIndex)
		{
			m_enumIndex = enumIndex;
			UpdateWWiseState();
		}
	}
	
	private void UpdateWWiseState()
	{
		if (IsIndexValid(m_enumIndex))
		{
			string stateName = GetStateName(m_enumIndex);
			GlobalAudioManager.Instance.SetState(GetGroupName(), stateName);
		}
	}
	
	public string GetDebugInfo()
	{
		// Index 0 is the starting value, so it gives an empty string and only changed states show
		// up in debug text.
		if (!IsIndexValid(m_enumIndex) || m_enumIndex == 0)
		{
			return string.Empty;
		}
		
		return GetGroupName() + " - " + GetStateName(m_enumIndex) + "\n";
	}
}
