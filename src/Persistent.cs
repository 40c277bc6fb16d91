/*
 * Marks fields or properties as Persistent, and ConversionType lists the conversion kinds a caller
 * may pass.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public sealed class Persistent : Attribute
{
	public enum ConversionType
	{
		Normal,
		Binary,
		ObjectPacket,
		GUIDLink
	}

	public Persistent()
	{
	}
	
	public Persistent(ConversionType convertType)
	{
	}
}
