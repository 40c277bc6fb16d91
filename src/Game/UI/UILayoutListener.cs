/*
 * A non-layout node that listens for position changes and does nothing on Reposition, so its role
 * is to pass dirty marks on to its dependents.
 */
using Onyx;
using UnityEngine.Serialization;

namespace Game.UI
{
	[ClassTooltip("Monitors this transform for dirty signals and forwards them to registered dependents.")]
	public class UILayoutListener : UILayoutComponent
	{
		public override bool IsLayout
		{
			get 
			{
				return false;
			}
		}
		
		public override DependencyTypeFlags IListenFor
		{
			get 
			{ 
				return DependencyTypeFlags.Position;
			}
		}
		
		public override void Reposition ()
		{
		}
	}
}
