/*
 * Holds the chatter flow charts read from one JSON bundle file and exposes them as the bundle's
 * data objects.
 */
using OEIFormats.FlowCharts.Chatter;
using Onyx;
using System.Collections.Generic;

public class ChatterBundle : DataBundle<ChatterData>
{
    List<ChatterData> ChatterFiles;

    public override List<ChatterData> DataObjects { get { return ChatterFiles; } }

    public static ChatterBundle LoadJson(string filename)
    {
        return DataBundle<ChatterData>.LoadJson<ChatterBundle>(filename);
    }
}
