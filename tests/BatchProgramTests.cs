/*
 * Checks BatchProgramState on NewProgram's four lines: comparisons over local variables give 1 or
 * 0 and add up, an unset variable throws, and Goto moves by label or by number.
 */
using System.Collections.Generic;
using Game;
using Xunit;

namespace Tests
{
	// Batch programs run by the console's Exec: comparisons over their variables, and jumps.
	[Collection("Engine")]
	public class BatchProgramTests
	{
		private static BatchProgramState NewProgram()
		{
			return new BatchProgramState("test.txt", new List<string> { "Echo start", "BatchLabel loop", "Echo again", "Echo end" });
		}

		[Fact]
		public void EvaluatesTwoCharacterComparisonsOverItsVariablesAndAnUnassignedOneThrows()
		{
			BatchProgramState program = NewProgram();
			program.LocalVariables["x"] = 5;
			Assert.Equal(1, program.EvaluateExpression("x >= 5"));
			Assert.Equal(0, program.EvaluateExpression("x != 5"));
			// With x = 5 the three terms give 0, 1 and 1, so the sum is 2.
			Assert.Equal(2, program.EvaluateExpression("(x <= 4) + (x >= 5) + (x != 4)"));
			Assert.Throws<UnassignedBatchVariableException>(() => program.GetLocalValue("y"));
		}

		[Fact]
		public void GotoFindsALabelIgnoringCaseOrElseReadsALineNumber()
		{
			BatchProgramState program = NewProgram();
			program.Goto("LOOP");
			// The label loop is list entry 1 and gives 0; the number 4 likewise gives 2.
			Assert.Equal(0, program.ExecutionLineNumber);
			program.Goto("4");
			Assert.Equal(2, program.ExecutionLineNumber);
			Assert.False(program.IsTerminated);
			program.IsTerminated = true;
			// Once terminated, the line number equals the program's four lines.
			Assert.Equal(4, program.ExecutionLineNumber);
		}
	}
}
