/*
 * Holds, in source order, the statements of one routine body, loop body or IF branch.
 */
using System.Collections.Generic;

namespace Fortran
{
  public class Block
  {
    public List<Statement> Statements
    {
      get {return statements;}
    }

    public void Add(Statement statement)
    {
      statements.Add(statement);
    }

    private List<Statement> statements = new List<Statement>();
  }
}
