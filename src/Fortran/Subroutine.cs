/*
 * One PROGRAM or SUBROUTINE unit: a name plus the top-level block that receives its statements,
 * which Add appends to.
 */
namespace Fortran
{
  public class Subroutine : IBlockContainer
  {
    public Subroutine(string name)
    {
      this.name = name;
    }

    public string Name
    {
      get {return name;}
      set {name = value;}
    }

    public Block Block
    {
      get {return block;}
      set {block = value;}
    }

    public void Add(Statement statement)
    {
      block.Add(statement);
    }

    private string name;
    private Block block = new Block();
  }
}
