namespace Fortran
{
  /// <summary>
  /// Marks a statement or routine that owns blocks of statements.
  /// </summary>
  public interface IBlockContainer
  {
  }
}
