/*
 * An IF with separate blocks for the true branch and the ELSE branch; an ELSE IF is stored as a
 * nested IfStatement inside the else block. ToString gives the text a diagram shows for it.
 */
namespace Fortran
{
  public class IfStatement : Statement, IBlockContainer
  {
    public IfStatement(int label, string condition) : base(label)
    {
      this.condition = condition;
    }

    public Block IfBlock
    {
      get {return ifBlock;}
      set {ifBlock = value;}
    }

    public Block ElseBlock
    {
      get {return elseBlock;}
      set {elseBlock = value;}
    }

    public override string ToString()
    {
      return "IF (" + condition + ")";
    }

    public override void Accept(IStatementVisitor visitor)
    {
      visitor.Visit(this);
    }

    private string condition;
    private Block ifBlock = new Block();
    private Block elseBlock = new Block();
  }
}
