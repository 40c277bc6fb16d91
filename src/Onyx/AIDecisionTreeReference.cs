/*
 * A reference to an AI decision tree by ID; the tree is looked up (through the handler the
 * resource manager installs) when Data is first read.
 */
using System;

namespace Onyx
{
	[Serializable]
	public class AIDecisionTreeReference : DataReference
	{
		public delegate AIDecisionTreeData GetDecisionTreeData(Guid id);

		public static event GetDecisionTreeData OnGetDecisionTreeData;

		[NonSerialized]
		private AIDecisionTreeData m_data;

		public AIDecisionTreeData Data
		{
			get
			{
				if (m_data != null)
				{
					return m_data;
				}
				AssignReference();
				return m_data;
			}
		}

		public override void AssignReference()
		{
			base.AssignReference();
			m_data = OnGetDecisionTreeData != null ? OnGetDecisionTreeData(ID) : null;
		}

		public override DataObjectType GetDataType()
		{
			return DataObjectType.DecisionTree;
		}

		public override string ToString()
		{
			if (m_data != null)
			{
				return m_data.ToString();
			}
			return "(Not Set)";
		}
	}
}
