/*
 * Text element contract: rebuild per canvas update, and give the instance id and shared material.
 */
using UnityEngine;
using UnityEngine.UI;
namespace TMPro
{
	public interface ITextElement
	{
		void Rebuild(CanvasUpdate update);

		int GetInstanceID();

		Material sharedMaterial { get; }
	}
}
