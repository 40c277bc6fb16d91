/*
 * Chooses between only adding zip entries and adding or updating them.
 */
namespace Ionic.Zip
{
	internal enum AddOrUpdateAction
	{
		AddOnly,
		AddOrUpdate
	}
}
