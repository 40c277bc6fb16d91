/*
 * Flags for timestamp formats: DOS 1, Windows 2, Unix 4 and InfoZip1 8, so DOS | Unix is 5.
 */
using System;
namespace Ionic.Zip
{
	[Flags]
	public enum ZipEntryTimestamp
	{
		None = 0,
		DOS = 1,
		Windows = 2,
		Unix = 4,
		InfoZip1 = 8
	}
}
