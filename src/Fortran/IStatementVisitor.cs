/*
 * One overload per concrete statement type; each Accept calls the overload for its own type.
 */
namespace Fortran
{
  public interface IStatementVisitor
  {
    void Visit(GotoStatement statement);
    void Visit(IfStatement statement);
    void Visit(DoStatement statement);
    void Visit(ReadStatement statement);
    void Visit(UnknownStatement statement);
  }
}
