/*
 * The HUD's command line: the text typed into it runs through CommandLineRun when submitted.
 */
using UnityEngine;

namespace Game.UI
{
	public class UICommandLine : MonoBehaviour
	{
		public string Text = string.Empty;

	}
}
