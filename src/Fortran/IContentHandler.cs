namespace Fortran
{
  /// <summary>
  /// Receives Fortran parsing events.
  /// </summary>
  /// <remarks>
  /// The label of each line is passed to StartLine before the
  /// notification for the statement on that line.  A logical IF
  /// with a single statement is reported as If, the statement,
  /// and EndIf.
  /// </remarks>
  public interface IContentHandler
  {
    /// <summary>
    /// Sets the current locator object defined in this interface.
    /// </summary>
    ILocator Locator {set;}

    /// <summary>
    /// Saves the label for the next line for use in a call of Subroutine, If,
    /// ElseIf, Else, EndIf, Do, Goto, Continue, Read, or Unknown.
    /// </summary>
    void StartLine(int label);

    /// <summary>
    /// Receives notification of the beginning of a program.
    /// </summary>
    void Program(string name);

    /// <summary>
    /// Receives notification of the beginning of a subroutine.
    /// </summary>
    void Subroutine(string name);

    /// <summary>
    /// Receives notification of the beginning of an if statement.
    /// </summary>
    void If(string condition);
    /// <summary>
    /// Receives notification of the beginning of an else if statement.
    /// </summary>
    void ElseIf(string condition);
    /// <summary>
    /// Receives notification of an else statement.
    /// </summary>
    void Else();
    /// <summary>
    /// Receives notification of the end of an if statement.
    /// </summary>
    void EndIf();

    /// <summary>
    /// Receives notification of the beginning of a do statement.
    /// </summary>
    void Do(int endLabel, string control);
    /// <summary>
    /// Receives notification of a continue statement.
    /// </summary>
    void Continue();

    /// <summary>
    /// Receives notification of a goto statement.
    /// </summary>
    void Goto(int targetLabel);

    /// <summary>
    /// Receives notification of a read statement.
    /// </summary>
    void Read(string text, int errLabel, int endLabel, int eorLabel);

    /// <summary>
    /// Receives notification of an unrecognized statement.
    /// </summary>
    void Unknown(string text);
  }
}
