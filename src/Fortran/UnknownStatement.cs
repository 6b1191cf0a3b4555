/*
 * A statement kept only as its text and label; ToString returns the text so a diagram can show it
 * as written.
 */
namespace Fortran
{
  public class UnknownStatement : Statement
  {
    public UnknownStatement(int label, string text) : base(label)
    {
      this.text = text;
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
  }
}
