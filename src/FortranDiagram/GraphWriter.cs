/*
 * Writes one routine as a Graphviz dot digraph. Runs of consecutive statements become record
 * nodes; a labeled plain statement, an IF or a GOTO ends the current run, each IF gets its own
 * node with TRUE and FALSE edges into its branches, and each DO becomes a cluster around its body.
 * The visitor walk shares the cursor fields statements, statementIndex and nodeStartIndex, which
 * nested visits save and restore. prevIDs holds the nodes that flow into the next node and
 * linkLabel the label for those edges; edges are gathered in links and written after all nodes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

using Fortran;

namespace FortranDiagram
{
  /// <summary>
  /// An edge between two IDs; a null or empty label draws a plain edge.
  /// </summary>
  internal struct Link
  {
    public Link(int source, int destination) : this(source, destination, null)
    {
    }

    public Link(int source, int destination, string label)
    {
      this.source = source;
      this.destination = destination;
      this.label = label;
    }

    public int source;
    public int destination;
    public string label;
  }

  internal class GraphWriter : IStatementVisitor
  {
    /// <summary>
    /// Numbers statements from 1 in the order they are first asked for and returns the same number
    /// on later calls. A node is named by the ID of its first statement.
    /// </summary>
    private int GetID(Statement statement)
    {
      int id;
      if (!ids.TryGetValue(statement, out id))
      {
        id = ids.Count + 1;
        ids.Add(statement, id);
      }
      return id;
    }

    /// <summary>
    /// Visits the block's statements in order with statementIndex as the cursor, then writes the
    /// run still open at the end, since at that point statementIndex equals the count.
    /// </summary>
    private void Write(Block block)
    {
      nodeStartIndex = 0;
      statements = block.Statements;
      for (statementIndex = 0; statementIndex < statements.Count; ++statementIndex)
        block.Statements[statementIndex].Accept(this);
      EndNode();
    }

    /// <summary>
    /// Emits statements nodeStartIndex through nodeEndIndex as one record node and links each node
    /// in prevIDs to it; an empty range emits nothing. Example: with nodeStartIndex 2 and
    /// nodeEndIndex 4, statements 2, 3 and 4 become three fields of the node named after statement
    /// 2, and prevIDs then holds only that ID.
    /// </summary>
    private void Write(int nodeEndIndex)
    {
      if (nodeStartIndex <= nodeEndIndex)
      {
        int id = GetID(statements[nodeStartIndex]);
        foreach (int prevID in prevIDs)
          links.Add(new Link(prevID, id, linkLabel));
        // The label applies only to the edges into the first node written after it was set.
        linkLabel = null;
        writer.Write("\t{0} [shape=record,label=\"{{", id);
        for (int index = nodeStartIndex; index <= nodeEndIndex; ++index)
        {
          Statement statement = statements[index];
          if (index != nodeStartIndex)
            writer.Write("|");
          // Braces, angle brackets and bars are record syntax, so they are escaped in the text.
          writer.Write("<{0}> {1} ", GetID(statement),
              Regex.Replace(statement.ToString().Replace('"', '\''), @"[{}<>|]", @"\$&"));
        }
        writer.WriteLine("}\"];");
        writer.WriteLine();
        prevIDs.Clear();
        prevIDs.Add(id);
        // The next run starts after the last statement written.
        nodeStartIndex = nodeEndIndex + 1;
      }
    }

    /// <summary>
    /// Closes the run before the current statement, since the visitor has not written that
    /// statement yet.
    /// </summary>
    private void EndNode()
    {
      Write(statementIndex - 1);
    }

    /// <summary>
    /// A labeled statement can be jumped to, so it must start a node: the run before it is closed
    /// and linked ahead of time to this statement's ID, which the next run will bear. prevIDs is
    /// cleared so that run does not add the same links again.
    /// </summary>
    private void EndNodeIfLabeled(Statement statement)
    {
      if (statement.Label != 0)
      {
        EndNode();
        int id = GetID(statement);
        foreach (int prevID in prevIDs)
          links.Add(new Link(prevID, id, linkLabel));
        prevIDs.Clear();
        linkLabel = null;
      }
    }

    /// <summary>
    /// Resets all per-diagram state, so one instance can draw several routines; name is used only
    /// as the graph title.
    /// </summary>
    public void Write(TextWriter writer, Subroutine subroutine, string name)
    {
      ids = new Dictionary<Statement, int>();
      prevIDs = new List<int>();
      links = new List<Link>();
      this.writer = writer;
      writer.WriteLine("digraph \"{0}\" {{", name);
      Write(subroutine.Block);
      // Edges are collected during the walk and written here, after all nodes and clusters.
      foreach (Link link in links)
        if (String.IsNullOrEmpty(link.label))
          writer.WriteLine("\t{0} -> {1};", link.source, link.destination);
        else
          writer.WriteLine("\t{0} -> {1} [label=\"{2}\"];", link.source, link.destination, link.label);
      writer.WriteLine("}");
    }

    #region IStatementVisitor Members

    /// <summary>
    /// The GOTO itself is not drawn: it ends the run, the next run starts after it, and the nodes
    /// in prevIDs link straight to the resolved target. prevIDs is then cleared because control
    /// does not fall through to the next statement.
    /// </summary>
    public void Visit(GotoStatement statement)
    {
      EndNode();
      nodeStartIndex = statementIndex + 1;
      // A label set by an enclosing IF, such as TRUE, is kept instead of GOTO.
      if (linkLabel == null)
        linkLabel = "GOTO";
      Statement target = statement.Target;
      // Follows chains of GOTOs, and steps into a loop's first body statement, because a loop gets
      // a cluster rather than a node. A GOTO met twice ends a cycle, which becomes the target.
      List<GotoStatement> followed = new List<GotoStatement>();
      while (true)
      {
        GotoStatement gotoStatement = target as GotoStatement;
        if (gotoStatement != null && !followed.Contains(gotoStatement))
        {
          followed.Add(gotoStatement);
          target = gotoStatement.Target;
          continue;
        }
        DoStatement doStatement = target as DoStatement;
        if (doStatement == null)
          break;
        // Example: GOTO 10, where 10 is GOTO 20 and 20 is a DO, ends at the first statement of
        // that loop's body.
        target = doStatement.Block.Statements[0];
      }
      // An unresolved GOTO has no target, so it gets no link.
      if (target != null)
      {
        int id = GetID(target);
        foreach (int prevID in prevIDs)
          links.Add(new Link(prevID, id, linkLabel));
      }
      prevIDs.Clear();
      linkLabel = null;
    }

    /// <summary>
    /// The IF becomes a node of its own: the run before it is closed, and Write(statementIndex)
    /// draws just the IF, leaving its ID in prevIDs. Both branches start from that ID, one with
    /// TRUE and one with FALSE, and afterwards prevIDs holds the last nodes of both, so the next
    /// node gets an edge from each.
    /// </summary>
    public void Visit(IfStatement statement)
    {
      EndNode();
      EndNodeIfLabeled(statement);
      Write(statementIndex);
      List<Statement> outerStatements = statements;
      int outerStatementIndex = statementIndex;
      int outerNodeStartIndex = nodeStartIndex;
      string outerLabel = linkLabel;
      // Copied because writing the true block replaces the contents of prevIDs.
      List<int> outerPrevIDs = new List<int>(prevIDs);
      linkLabel = "TRUE";
      Write(statement.IfBlock);
      List<int> elsePrevIDs = new List<int>(prevIDs);
      prevIDs = outerPrevIDs;      
      linkLabel = "FALSE";
      Write(statement.ElseBlock);
      // Joins the ends of both branches so they all flow into whatever follows the IF.
      prevIDs.AddRange(elsePrevIDs);
      // Restores the cursor so the outer loop resumes after the IF.
      statements = outerStatements;
      statementIndex = outerStatementIndex;
      nodeStartIndex = outerNodeStartIndex;
      linkLabel = outerLabel;
    }

    /// <summary>
    /// The DO statement gets no node; its Control text labels a cluster, named by the DO's ID, that
    /// encloses the body. prevIDs passes into and out of the body, so the node before the loop
    /// links to the body's first node and the body's last node links to what follows.
    /// </summary>
    public void Visit(DoStatement statement)
    {
      EndNode();
      nodeStartIndex = statementIndex + 1;
      writer.WriteLine("subgraph cluster{0} {{", GetID(statement));
      writer.WriteLine("\tlabel=\"{0}\";", statement.Control);
      List<Statement> outerStatements = statements;
      int outerStatementIndex = statementIndex;
      int outerNodeStartIndex = nodeStartIndex;
      Write(statement.Block);
      statements = outerStatements;
      statementIndex = outerStatementIndex;
      nodeStartIndex = outerNodeStartIndex;
      writer.WriteLine("}");
    }

    /// <summary>
    /// Adds nothing, so a READ stays in the current run as one field of the record.
    /// </summary>
    public void Visit(ReadStatement statement)
    {
    }

    /// <summary>
    /// An unlabeled statement simply joins the current run.
    /// </summary>
    public void Visit(UnknownStatement statement)
    {
      EndNodeIfLabeled(statement);
    }

    #endregion //IStatementVisitor Members

    TextWriter writer;
    Dictionary<Statement, int> ids;
    List<Statement> statements;
    /// <summary>
    /// Index of the statement being visited in statements.
    /// </summary>
    int statementIndex;
    /// <summary>
    /// Index of the first statement of the run not yet written.
    /// </summary>
    int nodeStartIndex;
    /// <summary>
    /// IDs of the nodes whose control reaches the next node written.
    /// </summary>
    List<int> prevIDs;
    /// <summary>
    /// Label for the next edges added; reset to null once used.
    /// </summary>
    string linkLabel;
    List<Link> links;
  }
}
