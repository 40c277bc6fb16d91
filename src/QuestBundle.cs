/*
 * Holds one bundle's quest definitions and exposes them as its data objects. The generic bundle
 * loader reads the bundle from a JSON file.
 */
using System.Collections.Generic;
using OEIFormats.FlowCharts;
using OEIFormats.FlowCharts.Quests;
using Onyx;
using Newtonsoft.Json;

public class QuestBundle : DataBundle<QuestData> {
	#region Accessors

	public override List<QuestData> DataObjects {
		get {
			return Quests;
		}
	}

	#endregion

	#region Variables

	List<QuestData> Quests;

	#endregion

	#region Methods

	public static QuestBundle LoadJson( string filename ) {
		return LoadJson<QuestBundle>( filename );
	}

	#endregion
}
