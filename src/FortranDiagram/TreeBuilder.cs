/*
 * Turns parser events into a statement tree for each routine. A stack of BlockContainer entries
 * tracks which block gets the next statement: PROGRAM or SUBROUTINE resets it to the routine's
 * block, IF and DO push, ELSE switches the top entry, and ENDIF or a labeled CONTINUE that ends a
 * loop pops. StartLine stores the label that the next event attaches to its statement and records
 * in labels, so a GOTO resolves at once or later through unresolvedGotos. A PROGRAM or SUBROUTINE
 * line must come first, since the other events work on the top of the stack.
 */
using System;
using System.Collections.Generic;

using Fortran;

namespace FortranDiagram
{
  /// <summary>
  /// Pairs an owner with the block currently being filled, so an IF can switch from its true block
  /// to its else block. A DO also keeps the label of the statement that ends it; others keep zero.
  /// </summary>
  internal struct BlockContainer
  {
    public BlockContainer(IBlockContainer container, Block block)
    {
      this.container = container;
      this.block = block;
    }

    public IBlockContainer container;
    public Block block;
    public int endLabel;
  }

  /// <summary>
  /// Writes each error as "line: message" to standard error; the static form lets TreeBuilder use
  /// the same format.
  /// </summary>
  internal class ErrorHandler : IErrorHandler
  {
    public static void ReportError(int lineNumber, string message)
    {
      Console.Error.WriteLine("{0}: {1}", lineNumber, message);
    }

    public void Error(int lineNumber, string message)
    {
      ReportError(lineNumber, message);
    }
  }

  internal class TreeBuilder : IContentHandler
  {
    /// <summary>
    /// Stores text as an UnknownStatement; an empty unlabeled line is dropped, but a labeled one is
    /// kept so jumps to it resolve. Example: label 0 with text "" adds nothing, while label 20 with
    /// "" adds an empty statement under 20.
    /// </summary>
    private void AddStatement(string text)
    {
      if (label != 0 || !String.IsNullOrEmpty(text))
      {
        Statement statement = new UnknownStatement(label, text);
        blocks.Peek().block.Add(statement);
        if (label != 0)
          labels.Add(label, statement);
      }
    }

    private void ReportError(string message)
    {
      ErrorHandler.ReportError(locator.LineNumber, message);
    }

    public List<Subroutine> Subroutines
    {
      get {return subroutines;}
    }

    #region IContentHandler Members

    public ILocator Locator
    {
      set {locator = value;}
    }

    public void StartLine(int label)
    {
      this.label = label;
    }

    /// <summary>
    /// A main program is handled like a subroutine.
    /// </summary>
    public void Program(string name)
    {
      Subroutine(name);
    }

    /// <summary>
    /// Pending GOTOs of the previous routine are resolved before labels is cleared, because labels
    /// are local to a routine.
    /// </summary>
    public void Subroutine(string name)
    {
      Subroutine subroutine = new Subroutine(name);
      subroutines.Add(subroutine);
      ResolveGotos();
      labels.Clear();
      blocks.Clear();
      blocks.Push(new BlockContainer(subroutine, subroutine.Block));
    }

    /// <summary>
    /// Used for block and logical IFs alike; the IfBlock gets the following statements until ELSE,
    /// ELSE IF or ENDIF. The label is cleared after use, so a logical IF's single statement, which
    /// arrives without a new StartLine, does not take the IF's label.
    /// </summary>
    public void If(string condition)
    {
      IfStatement statement = new IfStatement(label, condition);
      blocks.Peek().block.Add(statement);
      blocks.Push(new BlockContainer(statement, statement.IfBlock));
      if (label != 0)
      {
        labels.Add(label, statement);
        label = 0;
      }
    }

    /// <summary>
    /// The ELSE IF becomes a new IfStatement in the current IF's else block and replaces that IF's
    /// stack entry, so later statements fill its IfBlock and a single ENDIF closes the whole chain.
    /// </summary>
    public void ElseIf(string condition)
    {
      BlockContainer top = blocks.Peek();
      IfStatement container = top.container as IfStatement;
      if (container != null)
      {
        // Blocks compare by reference; already being in the else block means an ELSE came first.
        if (top.block != container.ElseBlock)
        {
          IfStatement statement = new IfStatement(label, condition);
          container.ElseBlock.Add(statement);
          blocks.Pop();
          blocks.Push(new BlockContainer(statement, statement.IfBlock));
          if (label != 0)
            labels.Add(label, statement);
        }
        else
          ReportError("ELSEIF after ELSE.");
      }
      else
        ReportError("ELSEIF without matching IF.");
    }

    /// <summary>
    /// BlockContainer is a struct, so top is a copy; changing its block takes effect only once the
    /// entry is popped and the copy pushed back.
    /// </summary>
    public void Else()
    {
      BlockContainer top = blocks.Peek();
      IfStatement container = top.container as IfStatement;
      if (container != null)
      {
        if (top.block != container.ElseBlock)
        {
          top.block = container.ElseBlock;
          blocks.Pop();
          blocks.Push(top);
        }
        else
          ReportError("Duplicate ELSE.");
      }
      else
        ReportError("ELSE without matching IF.");
    }

    /// <summary>
    /// An ENDIF while a DO is on top, such as a loop left open inside the IF, is reported and pops
    /// nothing.
    /// </summary>
    public void EndIf()
    {
      if (blocks.Peek().container is IfStatement)
        blocks.Pop();
      else
        ReportError("ENDIF without matching IF.");
    }

    /// <summary>
    /// Pushes the loop body with its end label. Example: "DO 10 I=1,N" pushes endLabel 10, and "10
    /// CONTINUE" later closes it.
    /// </summary>
    public void Do(int endLabel, string control)
    {
      DoStatement statement = new DoStatement(label, control);
      blocks.Peek().block.Add(statement);
      BlockContainer container = new BlockContainer(statement, statement.Block);
      container.endLabel = endLabel;
      blocks.Push(container);
      if (label != 0)
        labels.Add(label, statement);
    }

    public void Continue()
    {
      // The CONTINUE is stored inside the loop body before the loop is closed. A CONTINUE closes
      // the innermost DOs whose end label it carries; any other, such as a jump target, is a plain
      // statement. One that ends an outer DO while an inner block is still open is an error.
      AddStatement("CONTINUE");
      if (label != 0 && blocks.Peek().endLabel == label)
        while (blocks.Peek().endLabel == label)
          blocks.Pop();
      else if (label != 0)
        foreach (BlockContainer container in blocks)
          if (container.endLabel == label)
          {
            ReportError("Unexpected CONTINUE.");
            break;
          }
    }

    /// <summary>
    /// A backward jump resolves at once against labels; a forward jump is queued under its target
    /// label, with several GOTOs sharing one list, until ResolveGotos runs.
    /// </summary>
    public void Goto(int targetLabel)
    {
      GotoStatement statement = new GotoStatement(label);
      blocks.Peek().block.Add(statement);
      if (label != 0)
        labels.Add(label, statement);
      Statement target;
      if (labels.TryGetValue(targetLabel, out target))
        statement.Target = target;
      else
      {
        List<GotoStatement> statements;
        if(!unresolvedGotos.TryGetValue(targetLabel, out statements))
        {
          statements = new List<GotoStatement>();
          unresolvedGotos.Add(targetLabel, statements);
        }
        statements.Add(statement);
      }
    }

    /// <summary>
    /// The ERR, END and EOR labels are not used here; the READ is stored as plain text like an
    /// unknown statement.
    /// </summary>
    public void Read(string text, int errLabel, int endLabel, int eorLabel)
    {
      AddStatement(text);
    }

    public void Unknown(string text)
    {
      AddStatement(text);
    }

    #endregion //IContentHandler Members

    /// <summary>
    /// Public so the caller can resolve the last routine after parsing. Each GOTO whose label never
    /// appeared in the routine gets one error and keeps a null Target; the reported line is
    /// wherever the locator stands at that moment.
    /// </summary>
    public void ResolveGotos()
    {
      Statement target;
      foreach (KeyValuePair<int, List<GotoStatement>> pair in unresolvedGotos)
        foreach (GotoStatement statement in pair.Value)
          if (labels.TryGetValue(pair.Key, out target))
            statement.Target = target;
          else
            ReportError("Unresolved GOTO.");
      unresolvedGotos.Clear();
    }

    ILocator locator;
    /// <summary>
    /// Label from the last StartLine; 0 means none.
    /// </summary>
    int label;
    /// <summary>
    /// Labeled statements of the current routine; Dictionary.Add throws if a label is used twice
    /// within one routine.
    /// </summary>
    Dictionary<int, Statement> labels = new Dictionary<int, Statement>();
    List<Subroutine> subroutines = new List<Subroutine>();
    /// <summary>
    /// Innermost open block on top; the routine's own block is at the bottom.
    /// </summary>
    Stack<BlockContainer> blocks = new Stack<BlockContainer>();
    /// <summary>
    /// Forward GOTOs awaiting their target, keyed by target label.
    /// </summary>
    Dictionary<int, List<GotoStatement>> unresolvedGotos = new Dictionary<int, List<GotoStatement>>();
  }
}
