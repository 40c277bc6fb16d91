/*
 * Extension methods that subscribe or unsubscribe a parameterless action on a selector's
 * OnSelectedObjectChanged event, called directly on the selector.
 */
using Onyx;

namespace Game.UI
{
	public static class ISelectAnObjectExtender
    {
		public static void Subscribe<T>(this ISelectAnObject<T> selector, System.Action method)
		{
				selector.OnSelectedObjectChanged.Subscribe(method);	
		}
		
        public static void Unsubscribe<T>(this ISelectAnObject<T> selector, System.Action method)
        {
            selector.OnSelectedObjectChanged.Unsubscribe(method);
        }
    }
}
