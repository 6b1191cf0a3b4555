/*
 * Checks that TreeBuilder nests IF, ELSE IF, ELSE and DO blocks into a tree of Block objects and
 * links each GOTO to its target statement. It also checks the line-numbered messages written to
 * standard error for misplaced structure statements. Build is shared with GraphWriterTests so that
 * both suites build their trees in the same way.
 */
using System;
using System.IO;

using FortranDiagram;
using Xunit;

namespace Fortran.Tests
{
  /// <summary>
  /// Shares a collection with GraphWriterTests, which also writes errors, so that one test's capture
  /// of standard error never takes another's lines.
  /// </summary>
  [Collection("Console.Error")]
  public class TreeBuilderTests
  {
    /// <summary>
    /// Parses the lines into a TreeBuilder and resolves its jumps, as the program does.
    /// </summary>
    internal static TreeBuilder Build(params string[] lines)
    {
      TreeBuilder builder = new TreeBuilder();
      new Parser(builder, new ErrorHandler()).Parse(new StringReader(String.Join("\n", lines)));
      // Jumps are resolved only after the whole source is parsed, which lets a GOTO point forward
      // to a later label.
      builder.ResolveGotos();
      return builder;
    }

    [Fact]
    public void NestsBlocksAndResolvesGotos()
    {
      TreeBuilder builder = Build(
          "      SUBROUTINE S",
          "   10 IF (A) THEN",
          "        GOTO 30",
          "      ELSE IF (B) THEN",
          "        X = 1",
          "      ELSE",
          "        DO 20 I = 1, 2",
          "   20   CONTINUE",
          "      ENDIF",
          "      GOTO 10",
          "   30 Y = 2");
      // The top level holds only the IF, GOTO 10 and Y = 2, because everything between IF and
      // ENDIF is nested inside the IfStatement.
      Block block = Assert.Single(builder.Subroutines).Block;
      Assert.Equal(3, block.Statements.Count);
      IfStatement ifStatement = Assert.IsType<IfStatement>(block.Statements[0]);
      GotoStatement forward = Assert.IsType<GotoStatement>(Assert.Single(ifStatement.IfBlock.Statements));
      Assert.Same(block.Statements[2], forward.Target);
      // ELSE IF becomes an IfStatement that is the only statement of the outer ElseBlock, and the
      // following ELSE belongs to that inner IF.
      IfStatement elseIf = Assert.IsType<IfStatement>(Assert.Single(ifStatement.ElseBlock.Statements));
      Assert.Equal("X = 1", Assert.Single(elseIf.IfBlock.Statements).ToString());
      DoStatement loop = Assert.IsType<DoStatement>(Assert.Single(elseIf.ElseBlock.Statements));
      Assert.Equal("CONTINUE", Assert.Single(loop.Block.Statements).ToString());
      // GOTO 10 targets the labelled IfStatement itself, not a statement inside it.
      Assert.Same(ifStatement, Assert.IsType<GotoStatement>(block.Statements[1]).Target);
    }

    [Fact]
    public void ClosesLoopsOnlyAtTheirEndLabel()
    {
      TreeBuilder builder = Build(
          "      SUBROUTINE L",
          "      DO 20 I = 1, 2",
          "      DO 20 J = 1, 2",
          "        IF (A) GOTO 10",
          "        X = 1",
          "   10   CONTINUE",
          "        Y = 2",
          "   20 CONTINUE",
          "      Z = 3");
      Block block = Assert.Single(builder.Subroutines).Block;
      // Both loops end at label 20, so one CONTINUE closes both, and Z = 3 is the outer block's
      // second statement.
      Assert.Equal("Z = 3", block.Statements[1].ToString());
      DoStatement outer = Assert.IsType<DoStatement>(block.Statements[0]);
      DoStatement inner = Assert.IsType<DoStatement>(Assert.Single(outer.Block.Statements));
      // Label 10 closes nothing, so the inner body keeps all five statements: the logical IF, X =
      // 1, CONTINUE 10, Y = 2 and CONTINUE 20.
      Assert.Equal(5, inner.Block.Statements.Count);
    }

    [Fact]
    public void ReportsStructureMistakesWithLineNumbers()
    {
      // Standard error is captured for the build and restored in finally, so a failing build
      // cannot leave other tests writing into this capture.
      TextWriter error = Console.Error;
      StringWriter captured = new StringWriter();
      Console.SetError(captured);
      try
      {
        Build(
            "      PROGRAM P",
            "      ELSE",
            "      IF (A) THEN",
            "      ELSE",
            "      ELSE",
            "      ELSE IF (B) THEN",
            "      ENDIF",
            "      ENDIF",
            "      CONTINUE",
            "      DO 10 I = 1, 2",
            "      IF (A) THEN",
            "   10 CONTINUE",
            "      GOTO 99",
            "      SUBROUTINE Q");
      }
      finally
      {
        Console.SetError(error);
      }
      Assert.Equal(new string[] {"2: ELSE without matching IF.", "5: Duplicate ELSE.",
          "6: ELSEIF after ELSE.", "8: ENDIF without matching IF.", "12: Unexpected CONTINUE.",
          "14: Unresolved GOTO.", ""}, captured.ToString().Split(Environment.NewLine));
    }
  }
}
