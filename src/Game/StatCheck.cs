/*
 * Describes one stat check: which character tests which stat against a target number, whether it
 * is assisted, and the stat's display name.
 */
using UnityEngine;
using System;
using Onyx;


namespace Game
{




	public struct StatCheck
	{
		
		

		public GameObject Character;

		public System.Guid StatId
		{
			get
			{
				if ( this.Stat is Guid ) return (Guid)this.Stat;
				if ( this.Stat is DataObject ) return ((DataObject)this.Stat).ID;
				// Any other value, including the null set by the name-only constructor, yields
				// Guid.Empty.
				return System.Guid.Empty;
			}
		}
		
		public object Stat;
		
		public string StatName;
		
		public int Target;
		
		public bool IsAssisted;
		
		
		
		public StatCheck ( GameObject character, object stat, int targetNum, bool isAssisted )
		{
			this.Character	= character;
			this.Stat		= stat;
			// The display name is looked up using the character's gender.
			this.StatName	= GuiStringTable.GetStatString( stat, CharacterStatsUtility.GetGender(character) );
			this.Target		= targetNum;
			this.IsAssisted = isAssisted;
		}
	
		
		
		
		/// <summary>
		/// Passes stat.ID to the object constructor, so Stat holds a boxed Guid rather than the
		/// DataObject.
		/// </summary>
		public StatCheck(GameObject character, Onyx.DataObject stat, int targetNum, bool isAssisted) : this( character, stat.ID, targetNum, isAssisted )
		{

		}
		
		
		
		
		public StatCheck ( GameObject character, string statName, int targetNum, bool isAssisted )
		{
			this.Character	= character;
			this.Stat = null;
			this.StatName	= statName;
			this.Target		= targetNum;
			this.IsAssisted = isAssisted;
		}
		
	}

}
