/*
 * Helpers shared by the data bundles: rebuilding a bundle's ID lookup from its data list.
 */
using System;
using System.Collections.Generic;
using OEIFormats;

namespace Onyx
{
	public static class IDataBundleUtilities
	{
		public static void RebuildLookupTable<DataType>(IDataBundle<DataType> bundle) where DataType : class, IDataObject
		{
			Dictionary<Guid, DataType> lookupTable = bundle.LookupTable;
			lookupTable.Clear();

			List<DataType> dataObjects = bundle.DataObjects;
			if (dataObjects == null)
			{
				return;
			}

			for (int i = 0; i < dataObjects.Count; ++i)
			{
				DataType dataObject = dataObjects[i];
				if (dataObject != null)
				{
					// A repeated ID keeps the later definition.
					lookupTable[dataObject.ID] = dataObject;
				}
			}
		}
	}
}
