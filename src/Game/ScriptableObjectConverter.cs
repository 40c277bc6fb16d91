/*
 * Turns ScriptableObject assets into save values and back: ConvertTo picks a form by the value's
 * runtime type, and ConvertFrom builds a new T and refills it, so each stored form must match T.
 */
using UnityEngine;
using System.ComponentModel;
using System;
using System.Globalization;

namespace Game
{
	public class ScriptableObjectConverter<T> : TypeConverter where T : ScriptableObject
	{
        /// <summary>
        /// Quest is tested first and gives a packet, FlowChart gives its filename, and any other
        /// asset falls back to its name.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            Quest quest = (value as Quest);
            if (quest != null)
            {
                return new QuestSerializerPacket(quest.ID, quest.ActiveStates, quest.QuestDescriptionID);
            }

            if (value is FlowChart)
            {
                FlowChart flowChart = value as FlowChart;
                return flowChart.Filename;
            }

            return (value as ScriptableObject).name;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // The type checks test the new instance, so which branch runs depends on T and not on
            // the stored value.
            T converted = ScriptableObject.CreateInstance(typeof(T)) as T;
            if(converted as Quest != null) 
            {
                QuestSerializerPacket packet = value as QuestSerializerPacket;
                (converted as Quest).Load(packet.ID);
                (converted as Quest).ActiveStates = packet.ActiveStates;
                (converted as Quest).QuestDescriptionID = packet.QuestDescriptionID;
            }
            if(converted as FlowChart != null)
            {
                (converted as FlowChart).Load(value as string);
            }
            return converted;
        }
		
	}
}
