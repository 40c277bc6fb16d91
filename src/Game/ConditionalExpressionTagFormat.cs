namespace Game
{
	/// <summary>
	/// Describes how to format conditional expression tags
	/// </summary>
	public struct ConditionalExpressionTagFormat
	{
		public ConditionalExpressionTagFormat(bool? passing)
		{
			this.Passing = passing;
			this.OwnerFlowChart = null;
			this.OwnerFlowChartPlayer = null;
		}

		public bool? Passing;

		public FlowChart OwnerFlowChart;

		public FlowChartPlayer OwnerFlowChartPlayer;
	}
}
