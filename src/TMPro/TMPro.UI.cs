/*
 * Masking options for text: offsets as percentage or pixels, and mask off, hard or soft.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace TMPro
{
	public enum MaskingOffsetMode
	{
		Percentage,
		Pixel
	}

	public enum MaskingTypes
	{
		MaskOff,
		MaskHard,
		MaskSoft
	}
}
