/*
 * A serializable reference to data by ID. Assign stores the ID; a subclass's AssignReference
 * looks the data up (lazily when its Data is first read, at once when assigned a data object) and GetDataType says what kind of data
 * it points at.
 */
using System;

namespace Onyx
{
	[Serializable]
	public abstract class DataReference : DataObject
	{
		public void Assign(Guid id)
		{
			ID = id;
		}

		/// <summary>Points the reference at the given (loaded) data and looks it up again at once.</summary>
		public void Assign(DataObject data)
		{
			ID = data != null ? data.ID : Guid.Empty;
			AssignReference();
		}

		public void Clear()
		{
			Assign(null);
		}

		/// <summary>
		/// Resolves the ID into the referenced data; subclasses look their data up after calling
		/// this.
		/// </summary>
		public virtual void AssignReference()
		{
			AssignBaseReference();
		}

		/// <summary>
		/// Makes the ID usable on its own, before any lookup (the ID is kept as a Guid, so there is
		/// nothing to convert).
		/// </summary>
		public void AssignBaseReference()
		{
		}

		public override string ToString()
		{
			return ID.ToString();
		}
	}
}
