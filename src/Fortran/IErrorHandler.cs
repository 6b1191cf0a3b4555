namespace Fortran
{
  /// <summary>
  /// Receives notification of errors.
  /// </summary>
  public interface IErrorHandler
  {
    /// <summary>
    /// Receives notification of an error.
    /// </summary>
    void Error(int lineNumber, string message);
  }
}
