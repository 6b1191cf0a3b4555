namespace Fortran
{
  /// <summary>
  /// Provides access to the location of lines in the source.
  /// </summary>
  public interface ILocator
  {
    /// <summary>
    /// Gets the line number of the current line.
    /// </summary>
    int LineNumber {get;}
  }
}
