/*
 * Checks the DOT text that GraphWriter writes for a routine built by TreeBuilderTests.Build. The
 * tests cover IF branches labelled TRUE and FALSE, a DO loop drawn as a cluster labelled with its
 * control text, GOTO edges, and termination when GOTOs form a cycle. The class shares the
 * "Console.Error" collection with TreeBuilderTests because building writes its errors to standard
 * error.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using FortranDiagram;
using Xunit;

namespace Fortran.Tests
{
  [Collection("Console.Error")]
  public class GraphWriterTests
  {
    [Fact]
    public void WritesBranchesJumpsAndLoops()
    {
      TreeBuilder builder = TreeBuilderTests.Build(
          "      SUBROUTINE G",
          "      IF (A) THEN",
          "        X = 1",
          "      ELSE",
          "        Y = 2",
          "      ENDIF",
          "    5 DO 10 I = 1, 3",
          "   10 CONTINUE",
          "      GOTO 5");
      StringWriter writer = new StringWriter();
      new GraphWriter().Write(writer, builder.Subroutines[0], "G.dot");
      string dot = writer.ToString();
      // Statements are numbered in source order, so the IF is node 1, its THEN statement is 2 and
      // its ELSE statement is 3.
      Assert.Contains("\t1 -> 2 [label=\"TRUE\"];", dot);
      Assert.Contains("\t1 -> 3 [label=\"FALSE\"];", dot);
      Assert.Contains("subgraph cluster4 {", dot);
      Assert.Contains("\tlabel=\"I = 1, 3\";", dot);
      // The GOTO to the DO lands on the loop's first body statement.
      Assert.Contains("\t5 -> 5 [label=\"GOTO\"];", dot);
    }

    [Fact]
    public void EndsGotoCyclesAndSkipsUnresolvedGotos()
    {
      TreeBuilder builder = TreeBuilderTests.Build(
          "      SUBROUTINE C",
          "      X = 1",
          "   10 GOTO 20",
          "   20 GOTO 10",
          "      GOTO 99");
      StringWriter writer = new StringWriter();
      // Writing runs on a task with a ten second limit, so a GOTO cycle that never ended fails the
      // test instead of hanging it.
      Task task = Task.Run(() => new GraphWriter().Write(writer, builder.Subroutines[0], "C.dot"));
      Assert.True(task.Wait(TimeSpan.FromSeconds(10)));
      // GOTO 20 (node 1) reaches GOTO 10 (node 2), whose jump back closes the cycle; GOTO 99 has
      // no target.
      Assert.Contains("\t1 -> 2 [label=\"GOTO\"];", writer.ToString());
    }
  }
}
