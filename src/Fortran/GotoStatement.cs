/*
 * A jump whose Target is the labeled statement it leads to; it stays null until, and unless, that
 * label is resolved.
 */
namespace Fortran
{
  public class GotoStatement : Statement
  {
    public GotoStatement(int label) : base(label)
    {
    }

    public Statement Target
    {
      get {return target;}
      set {target = value;}
    }

    public override void Accept(IStatementVisitor visitor)
    {
      visitor.Visit(this);
    }

    private Statement target;
  }
}
