/*
 * The folder saved games go in on Windows: the user's documents folder.
 */
using System;

namespace Game
{
	public static class WindowsPathHelper
	{
		public static string GetSaveGameDirectory()
		{
			return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
		}
	}
}
