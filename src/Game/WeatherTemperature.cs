/*
 * Serializable temperature bands, hottest first; Count equals 5, the band count.
 */
using System;

namespace Game
{
	[Serializable]
	public enum WeatherTemperature
	{
		VeryHot,
		Hot,
		Neutral,
		Cold,
		VeryCold,
		Count
	}
}
