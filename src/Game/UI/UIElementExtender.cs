/*
 * Builds layout dependency graphs: extension methods let any layout component register, unregister
 * or dirty its dependents by forwarding to its UILayoutData, and the flag overloads expand a flag
 * set into one call per dependency type. DependencyEdge is one edge between two layout datas, the
 * element type of the debug edge set that SetDirty accepts.
 */
using System;
using UnityEngine;
using System.Diagnostics;
using System.Collections.Generic;

using Debug = UnityEngine.Debug;

using Object = UnityEngine.Object;

namespace Game.UI
{
	public struct DependencyEdge
	{
		public readonly UILayoutData From;
		public readonly UILayoutData To;
		public readonly bool IsHierarchy;
		public readonly DependencyType Type;

		public DependencyEdge( UILayoutData from, UILayoutData to, bool isHierarchy, DependencyType type )
		{
			this.From = from;
			this.To = to;
			this.IsHierarchy = isHierarchy;
			this.Type = type;
		}

		public string GetString()
		{
			string[] attributes = new string[] { "color=" + GetColor(), null };

			if( IsHierarchy )
			{
				attributes[1] = "style=dotted";
			}

			// Emits one Graphviz DOT edge line keyed by the source behaviours' instance IDs,
			// colored blue, green or magenta by dependency type and dotted for hierarchy edges.
			return "\t" + From.SourceBehaviour.GetInstanceID() + " -> " + To.SourceBehaviour.GetInstanceID() + " [" + TextUtils.Join( ",", attributes, true, false ) + "];";
		}

		private string GetColor()
		{
			if( Type == DependencyType.Position )
			{
				return "blue";
			}
			else if( Type == DependencyType.Size )
			{
				return "green";
			}
			else
			{
				return "magenta";
			}
		}
	}

	public static class IUILayoutExtender
	{
		public static int GetLayoutDepth( this IUILayoutComponent self, DependencyType type )
		{
			return self.GetUILayoutData().GetLayoutDepth( type );
		}
		
		public static void RegisterDependent( this IUILayoutComponent self,  IUILayoutComponent layout, DependencyTypeFlags flags )
		{
			// Walks every type below MAX and tests bit (int)type of the flags, so flags with only
			// the Size bit set register just the Size dependency; UnregisterDependent uses the
			// same mapping.
			for( DependencyType type = DependencyType.Position; type < DependencyType.Count; type++ )
			{
				DependencyTypeFlags typeFlag = (DependencyTypeFlags)( 1 << (int)type );
				
				if ( ( typeFlag & flags ) != 0 )
				{
					self.GetUILayoutData().RegisterDependent( layout, type );
				}
			}
		}
		
		public static void RegisterDependent( this IUILayoutComponent self, IUILayoutComponent layout, DependencyType type )
		{
			self.GetUILayoutData().RegisterDependent( layout, type );
		}
		
		public static void UnregisterDependent( this IUILayoutComponent self, IUILayoutComponent layout, DependencyTypeFlags flags )
		{
			for( DependencyType type = DependencyType.Position; type < DependencyType.Count; type++ )
			{
				DependencyTypeFlags typeFlag = (DependencyTypeFlags)( 1 << (int)type );

				if ( ( typeFlag & flags ) != 0 )
				{
					self.GetUILayoutData().UnregisterDependent( layout, type );
				}
			}
		}
		
		public static void UnregisterDependent( this IUILayoutComponent self, IUILayoutComponent layout, DependencyType type )
		{
			self.GetUILayoutData().UnregisterDependent( layout, type );
		}
		
		public static void SetDirty( this IUILayoutComponent self, int layoutDepth = 0, DependencyTypeFlags typeFlags = DependencyTypeFlags.Position | DependencyTypeFlags.Size, bool recurseHierarchy = true, HashSet<DependencyEdge> debugEdges = null )
		{
			self.GetUILayoutData().SetDirty( layoutDepth, typeFlags, recurseHierarchy, debugEdges );
		}
		
		public static void _UnsetDirty( this IUILayoutComponent self )
		{
			self.GetUILayoutData()._UnsetDirty();
		}
	}
}
