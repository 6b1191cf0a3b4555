namespace Fortran
{
  /// <summary>
  /// A loop statement whose body is its own block. The body ends where the builder sees a CONTINUE
  /// with the loop's end label.
  /// </summary>
  public class DoStatement : Statement, IBlockContainer
  {
    public DoStatement(int label, string control) : base(label)
    {
      this.control = control;
    }

    public string Control
    {
      get {return control;}
      set {control = value;}
    }

    public Block Block
    {
      get {return block;}
      set {block = value;}
    }

    public override void Accept(IStatementVisitor visitor)
    {
      visitor.Visit(this);
    }

    private string control;
    private Block block = new Block();
  }
}
