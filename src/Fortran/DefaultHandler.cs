/*
 * Ignores every parsing event and the locator, so a handler can derive from it and override only
 * the notifications it cares about.
 */
namespace Fortran
{
  /// <summary>
  /// Provides a default (empty) implementation of IContentHandler.
  /// </summary>
  public class DefaultHandler : IContentHandler
  {
    public virtual ILocator Locator
    {
      set {}
    }

    public virtual void StartLine(int label) {}

    public virtual void Program(string name) {}
    public virtual void Subroutine(string name) {}

    public virtual void If(string condition) {}
    public virtual void IfThen(string condition) {}
    public virtual void ElseIf(string condition) {}
    public virtual void Else() {}
    public virtual void EndIf() {}

    public virtual void Do(int endLabel, string control) {}
    public virtual void Continue() {}

    public virtual void Goto(int targetLabel) {}

    /// <summary>
    /// Each label argument is Parser.NullLabel, which is 0, when its specifier is missing from the
    /// statement.
    /// </summary>
    public virtual void Read(string text, int errLabel, int endLabel, int eorLabel) {}

    public virtual void Unknown(string text) {}
  }
}
