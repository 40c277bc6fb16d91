/*
 * Tracks a two-valued audio state and sends either ActiveState or InactiveState for the data's
 * group to GlobalAudioManager. Initialize always sends the inactive state first, and after that
 * Update sends only on a change.
 */
using Game.GameData;
using Onyx;

/// <summary>
/// AudioToggleState holds common functionality for states that are either active or inactive.
/// </summary>
public class AudioToggleState
{
	private AudioToggleStateData m_data;
	private bool m_active;
	
	/// <summary>
	/// Return whether this state is active.
	/// </summary>
	public bool Active
	{
		get { return m_active; }
	}
	
	/// <summary>
	/// Initialize with the specified data.
	/// </summary>
	public void Initialize(AudioToggleStateData data)
	{
		m_data = data;
		m_active = false;
		UpdateWWiseState();
	}
	
	/// <summary>
	/// Activate the specified state.
	/// </summary>
	public void Update(bool active)
	{
		if (m_active != active)
		{
			m_active = active;
			UpdateWWiseState();
		}
	}
	
	/// <summary>
	/// Update the change in state with WWise.
	/// </summary>
	private void UpdateWWiseState()
	{
		// Without data nothing is sent, but m_active still follows Update.
		if (m_data != null)
		{
			string stateName = (!m_active) ? m_data.InactiveState : m_data.ActiveState;
			GlobalAudioManager.Instance.SetState(m_data.Group, stateName);
		}
	}
	
	/// <summary>
	/// Get the current state as a debug string.
	/// </summary>
	public string GetDebugInfo()
	{
		// Both debug methods read m_data without a null check, so Initialize must have been given
		// data before they are called.
		if (m_active)
		{
			return m_data.Group + " - " + m_data.ActiveState + "\n";
		}
		else
		{
			return m_data.Group + " - " + m_data.InactiveState + "\n";
		}
	}
	
	/// <summary>
	/// Get the active state as a debug string.
	/// </summary>
	public string GetActiveDebugInfo()
	{
		// Gives an empty string while inactive, so joined debug text lists only the active
		// toggles.
		if (m_active)
		{
			return m_data.Group + " - " + m_data.ActiveState + "\n";
		}
		else
		{
			return string.Empty;
		}
	}
}
