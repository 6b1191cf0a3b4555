/*
 * Base of every statement: Label is its numeric label, 0 when it has none, and Accept picks the
 * visitor overload for the concrete type.
 */
namespace Fortran
{
  public abstract class Statement
  {
    public Statement(int label)
    {
      this.label = label;
    }

    public int Label
    {
      get {return label;}
      set {label = value;}
    }

    public abstract void Accept(IStatementVisitor visitor);

    private int label;
  }
}
