/*
 * Holds a READ's raw text and, as statement objects rather than label numbers, the places its
 * ERR=, END= and EOR= branches lead to. ToString returns the raw text, which is what a diagram
 * draws for it.
 */
namespace Fortran
{
  public class ReadStatement : Statement
  {
    public ReadStatement(int label, string text,
        Statement errTarget, Statement endTarget, Statement eorTarget)
      : base(label)
    {
      this.text = text;
      this.errTarget = errTarget;
      this.endTarget = endTarget;
      this.eorTarget = eorTarget;
    }

    public Statement ErrTarget
    {
      get {return errTarget;}
      set {errTarget = value;}
    }

    public Statement EndTarget
    {
      get {return endTarget;}
      set {endTarget = value;}
    }

    public Statement EorTarget
    {
      get {return eorTarget;}
      set {eorTarget = value;}
    }

    public override string ToString()
    {
      return text;
    }

    public override void Accept(IStatementVisitor visitor)
    {
      visitor.Visit(this);
    }

    private string text;
    private Statement errTarget;
    private Statement endTarget;
    private Statement eorTarget;
  }
}
