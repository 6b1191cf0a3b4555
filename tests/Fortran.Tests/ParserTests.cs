/*
 * Drives Parser over short fixed-form sources and compares the exact sequence of events and errors
 * it reports. Recorder acts as both handler and error handler, so both kinds of call land in one
 * list in the order they happened. This shows where an error falls relative to the statements
 * around it.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Xunit;

namespace Fortran.Tests
{
  /// <summary>
  /// Records each parse event and error as a short string.
  /// </summary>
  internal class Recorder : DefaultHandler, IErrorHandler
  {
    /// <summary>
    /// Joins the lines with "\n" into one reader, so each test line is one source line and errors
    /// carry its 1-based number.
    /// </summary>
    public static List<string> Parse(params string[] lines)
    {
      Recorder recorder = new Recorder();
      new Parser(recorder, recorder).Parse(new StringReader(String.Join("\n", lines)));
      return recorder.events;
    }

    /// <summary>
    /// Unlabelled lines arrive with label 0 and add no entry, so only real labels appear in the
    /// list.
    /// </summary>
    public override void StartLine(int label) {if (label != 0) events.Add("Label " + label);}
    public override void Program(string name) {events.Add("Program " + name);}
    public override void Subroutine(string name) {events.Add("Subroutine " + name);}
    public override void If(string condition) {events.Add("If " + condition);}
    public override void ElseIf(string condition) {events.Add("ElseIf " + condition);}
    public override void Else() {events.Add("Else");}
    public override void EndIf() {events.Add("EndIf");}
    public override void Do(int endLabel, string control) {events.Add("Do " + endLabel + " " + control);}
    public override void Continue() {events.Add("Continue");}
    public override void Goto(int targetLabel) {events.Add("Goto " + targetLabel);}
    public override void Unknown(string text) {events.Add("Unknown " + text);}

    /// <summary>
    /// An absent ERR, END or EOR label is shown as 0, as in "ERR=30, END=40" giving "30 40 0".
    /// </summary>
    public override void Read(string text, int errLabel, int endLabel, int eorLabel)
    {
      events.Add(String.Format("Read {0} {1} {2} {3}", text, errLabel, endLabel, eorLabel));
    }

    public void Error(int lineNumber, string message)
    {
      events.Add(lineNumber + ": " + message);
    }

    private List<string> events = new List<string>();
  }

  public class ParserTests
  {
    [Fact]
    public void ReportsEachStatementAsItsEvent()
    {
      List<string> events = Recorder.Parse(
          "C     A comment line",
          "      PROGRAM MAIN",
          "   10 X = 1 +",
          "     12",
          "      IF (X .GT. 0) GOTO 10",
          "      IF (X .EQ. 1) THEN",
          "      ELSE IF (X .EQ. 2) THEN",
          "      ELSE",
          "      ENDIF",
          "      DO 20 I = 1, 10",
          "   20 CONTINUE",
          "      READ (5, 100, ERR=30, END=40) X",
          "      SUBROUTINE F(A)");
      // "     12" is a continuation line: the '1' in column 6 marks it, so "2" is appended to give
      // "X = 1 +2". A logical IF with GOTO is reported as If, Goto, EndIf, the same shape as a
      // block IF.
      Assert.Equal(new string[] {"Program MAIN", "Label 10", "Unknown X = 1 +2",
          "If X .GT. 0", "Goto 10", "EndIf", "If X .EQ. 1", "ElseIf X .EQ. 2", "Else", "EndIf",
          "Do 20 I = 1, 10", "Label 20", "Continue", "Read READ (5, 100, ERR=30, END=40) X 30 40 0",
          "Subroutine F"}, events);
    }

    [Fact]
    public void HandlesLongLinesBlankEndIfAndNestedConditions()
    {
      List<string> events = Recorder.Parse(
          "      PROGRAM MAIN",
          "      IF (X .GT. 0) THEN",
          "      END IF",
          "      IF (ABS(X) .LT. 1.0) GOTO 10",
          "      IF (X .GT. 0) CALL F(Y(1))",
          "      CALL G(1, 2,",
          "     1       3)",
          "      X = " + new String('1', 70));
      Assert.Equal(new string[] {"Program MAIN", "If X .GT. 0", "EndIf",
          "If ABS(X) .LT. 1.0", "Goto 10", "EndIf", "If X .GT. 0", "Unknown CALL F(Y(1))", "EndIf",
          "8: Line is too long.", "Unknown CALL G(1, 2,       3)", "Unknown X = " + new String('1', 70)},
          events);
    }

    [Fact]
    public void ReportsInvalidLabelWithItsLineNumber()
    {
      List<string> events = Recorder.Parse(
          "      PROGRAM MAIN",
          "  A10 X = 1");
      // A bad label character is reported with its line number, and the statement on that line is
      // still passed on.
      Assert.Equal(new string[] {"Program MAIN", "2: Invalid character 'A' in label field.",
          "Unknown X = 1"}, events);
    }
  }
}
