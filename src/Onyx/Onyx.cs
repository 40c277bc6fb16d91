/*
 * Engine data enums and contracts: data object kinds, exception modes, texture channels and time
 * types. The interfaces cover Guid-keyed data bundles, Guid lookup of game data, versioned binary
 * and JSON persistence, and unique IDs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using OEIFormats;
using UnityEngine;
namespace Onyx
{
	public enum DataObjectType
	{
		None,
		GameData,
		DecisionTree,
		Conversation,
		Quest,
		GlobalScript,
		GlobalExpression,
		GlobalPreference,
		Chatter
	}

	public enum ExceptionMode
	{
		Catch,
		Rethrow,
		RethrowExceptFinal,
		Ignore
	}

	public interface IDataBundle<DataType> where DataType : class, IDataObject
	{
		List<DataType> DataObjects { get; }

		Dictionary<Guid, DataType> LookupTable { get; }
	}

	public interface IGameDataOwner
	{
		void GetDataObjects(List<IDataObject> dataReferences);
	}

	public interface IGameDataProvider
	{
		GameDataObject GetGameDataObject(Guid id);
	}

	/// <summary>
	/// Its members match the names and types of those on UnityEngine.Behaviour and Component. A
	/// MonoBehaviour subclass therefore implements this interface with no extra code.
	/// </summary>
	public interface IMonoBehaviour
	{
		bool enabled { get; set; }

		string name { get; set; }

		GameObject gameObject { get; }

		Transform transform { get; }
	}

	public interface IUniqueID
	{
		Guid GetUniqueID();
	}

	public enum TextureChannel
	{
		R,
		G,
		B,
		A
	}

	public enum TimeType
	{
		GameTime,
		EffectTime,
		None
	}
}
