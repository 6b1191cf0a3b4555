/*
 * Reads fixed-form Fortran source and reports each statement to an IContentHandler as events,
 * passing the statement's label through StartLine first. Parse primes a one-line lookahead so that
 * ReadLine can join continuation lines onto a statement before ParseLine classifies it with a
 * chain of regular expressions. The parser serves as its own locator, so a handler can ask for the
 * current line number while an event is being delivered. Overlong lines and bad label characters
 * go to the optional IErrorHandler and are dropped when there is none.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Fortran
{
  public class Parser : ILocator
  {
    public Parser()
    {
    }

    public Parser(IContentHandler contentHandler)
      : this(contentHandler, null)
    {
    }

    public Parser(IContentHandler contentHandler, IErrorHandler errorHandler)
    {
      this.contentHandler = contentHandler;
      this.errorHandler = errorHandler;
    }

    public IContentHandler ContentHandler
    {
      get {return contentHandler;}
      set {contentHandler = value;}
    }

    public IErrorHandler ErrorHandler
    {
      get {return errorHandler;}
      set {errorHandler = value;}
    }

    public int LineNumber
    {
      get {return lineNumber;}
    }

    public void Parse(TextReader reader)
    {
      // With no content handler there is nobody to report to, so nothing is read.
      if (contentHandler == null)
        return;
      lineNumber = 0;
      // The locator is handed over before any event, so every notification can already ask for a
      // line number.
      contentHandler.Locator = this;
      this.reader = reader;
      // ReadLine always returns the line buffered here earlier, so the first line must be read
      // before the loop starts.
      nextLine = DoReadLine();
      for (String line = ReadLine(); line != null; line = ReadLine())
      {
        if (IsComment(line))
          continue;
        // Empty lines are not comments; they reach ParseLine and come out as Unknown with empty
        // text.
        ParseLine(line);
      }
    }

    private String ReadLine()
    {
      String line = nextLine;
      ++lineNumber;
      if (line != null)
      {
        nextLine = DoReadLine();
        if (!IsComment(line))
          while (nextLine != null && IsContinuation(nextLine))
          {
            // Columns 1 to 6 of a continuation line hold the label field and the continuation
            // mark, so only the text from column 7 on is joined.
            line += nextLine.Substring(ContinuationCharPos + 1);
            ++lineNumber;
            nextLine = DoReadLine();
          }
      }
      return line;
    }

    private String DoReadLine()
    {
      String line = reader.ReadLine();
      // Lines over 72 columns are only reported, never truncated. lineNumber counts the lines
      // consumed so far, so the line just read is the next one.
      if (line != null && line.Length > 72 && errorHandler != null)
        errorHandler.Error(lineNumber + 1, "Line is too long.");
      return line;
    }

    /// <summary>
    /// A C, c, * or ! in column 1 marks a comment line.
    /// </summary>
    private bool IsComment(String line)
    {
      return line.Length > 0 && (line[0] == 'C' || line[0] == 'c'
          || line[0] == '*' || line[0] == '!');
    }

    /// <summary>
    /// Column 6 holding anything but a blank or 0 marks a continuation; lines of five characters or
    /// fewer, and comment lines, never continue a statement.
    /// </summary>
    private bool IsContinuation(String line)
    {
      return line.Length > ContinuationCharPos && !IsComment(line)
          && line[ContinuationCharPos] != ' '
          && line[ContinuationCharPos] != '0';
    }

    /// <summary>
    /// Reads columns 1 to 5 and skips blanks, so "  1 0" gives 10. Any other character is reported
    /// and the line counts as unlabeled, as does a blank field. At most five digits are collected,
    /// so Int32.Parse cannot overflow.
    /// </summary>
    private int GetLabel(String line)
    {
      StringBuilder sb = new StringBuilder();
      int end = Math.Min(ContinuationCharPos, line.Length);
      for (int p = 0; p < end; ++p)
        if (Char.IsDigit(line[p]))
          sb.Append(line[p]);
        else if (line[p] != ' ')
        {
          if (errorHandler != null)
            errorHandler.Error(lineNumber,
                String.Format("Invalid character '{0}' in label field.", line[p]));
          return NullLabel;
        }
      if (sb.Length <= 0)
        return NullLabel;
      return Int32.Parse(sb.ToString());
    }

    /// <summary>
    /// Collects the leading run of letters and digits in upper case, e.g. "EndIf" gives "ENDIF".
    /// Blanks are not significant and are passed over, so "END IF" gives "ENDIF" too.
    /// </summary>
    private String GetFirstToken(String str)
    {
      // Stops at the first character that is neither alphanumeric nor blank, so "GO TO 10" gives
      // "GOTO10" and "ELSE IF (X)" gives "ELSEIF".
      StringBuilder sb = new StringBuilder();
      foreach (char c in str)
        if (Char.IsLetterOrDigit(c))
          sb.Append(Char.ToUpper(c));
        else if (c != ' ')
          break;
      return sb.ToString();
    }

    private void ParseLine(String line)
    {
      // The label goes out before the statement's event, so the handler can attach it to whatever
      // that event creates.
      contentHandler.StartLine(GetLabel(line));
      // Remove the label field (0 - 4) and the continuation character.
      line = line.Substring(Math.Min(ContinuationCharPos + 1, line.Length)).Trim();
      // The token settles ELSE, ENDIF and CONTINUE, whose spacing may vary; the regexes match the
      // trimmed line as a whole.
      string token = GetFirstToken(line);
      Match m;
      // Order matters: IfThenRegex must come before IfRegex, which would otherwise also match "IF
      // (X) THEN" and take THEN as the single statement.
      if ((m = ProgramRegex.Match(line)).Success)
        contentHandler.Program(m.Groups[1].Value);
      else if ((m = SubroutineRegex.Match(line)).Success)
        contentHandler.Subroutine(m.Groups[1].Value);
      else if ((m = IfThenRegex.Match(line)).Success)
        contentHandler.If(m.Groups[1].Value);
      else if ((m = IfRegex.Match(line)).Success)
      {
        // A logical IF is reported as If, its one statement, then EndIf, all under the single
        // StartLine above.
        contentHandler.If(m.Groups[1].Value);
        // The token is passed as null because the statement after the condition has its own first
        // token.
        ParseSubStatement(m.Groups[2].Value, null);
        contentHandler.EndIf();
      }
      else if ((m = ElseIfRegex.Match(line)).Success)
        contentHandler.ElseIf(m.Groups[1].Value);
      else if (token == "ELSE")
        contentHandler.Else();
      else if (token == "ENDIF")
        contentHandler.EndIf();
      else if ((m = DoRegex.Match(line)).Success)
        contentHandler.Do(Int32.Parse(m.Groups[1].Value), m.Groups[2].Value);
      else
        ParseSubStatement(line, token);
    }

    /// <summary>
    /// Handles the statements that may stand on their own line or follow a logical IF. Example:
    /// "READ (5, 100, END=900) X" reports errLabel 0, endLabel 900 and eorLabel 0. Anything that
    /// fits no pattern, such as "GO TO (10,20) I", goes to Unknown with its text.
    /// </summary>
    private void ParseSubStatement(String str, String token)
    {
      if (token == null)
        token = GetFirstToken(str);
      // Because the token ends only at punctuation, a CONTINUE must be the whole statement to be
      // recognised.
      if (token == "CONTINUE")
        contentHandler.Continue();
      else
      {
        Match m;
        if ((m = GotoRegex.Match(str)).Success)
          contentHandler.Goto(Int32.Parse(m.Groups[1].Value));
        else if ((m = ReadRegex.Match(str)).Success)
        {
          String readSpec = m.Groups[1].Value;
          // NullLabel means the specifier is absent.
          int errLabel = NullLabel;
          if ((m = ReadErrRegex.Match(readSpec)).Success)
            errLabel = Int32.Parse(m.Groups[1].Value);
          int endLabel = NullLabel;
          if ((m = ReadEndRegex.Match(readSpec)).Success)
            endLabel = Int32.Parse(m.Groups[1].Value);
          int eorLabel = NullLabel;
          if ((m = ReadEorRegex.Match(readSpec)).Success)
            eorLabel = Int32.Parse(m.Groups[1].Value);
          contentHandler.Read(str, errLabel, endLabel, eorLabel);
        }
        else
          contentHandler.Unknown(str);
      }
    }

    /// <summary>
    /// The name is a single word with no blanks, running to the end of the line.
    /// </summary>
    private readonly Regex ProgramRegex
        = new Regex(@"^PROGRAM +([^ ]+)$", RegexOptions.IgnoreCase);

    /// <summary>
    /// The name stops at a blank or '(', and an argument list in parentheses may follow.
    /// </summary>
    private readonly Regex SubroutineRegex
        = new Regex(@"^SUBROUTINE +([^( ]+)( *\(.*\))?$", RegexOptions.IgnoreCase);

    /// <summary>
    /// (.+) is greedy, so the condition runs up to the last ')' before THEN.
    /// </summary>
    private readonly Regex IfThenRegex
        = new Regex(@"^IF *\((.+)\) *THEN$", RegexOptions.IgnoreCase);

    /// <summary>
    /// The condition ends at the parenthesis that matches the one after IF; the balancing group
    /// "open" counts the parentheses nested inside it.
    /// </summary>
    private readonly Regex IfRegex
        = new Regex(@"^IF *\(((?:[^()]|\((?<open>)|\)(?<-open>))+(?(open)(?!)))\) *(.+)$",
            RegexOptions.IgnoreCase);

    private readonly Regex ElseIfRegex
        = new Regex(@"^ELSE *IF *\((.+)\) *THEN$", RegexOptions.IgnoreCase);

    /// <summary>
    /// The loop must name its end label; the comma after the label is optional, so "DO 10 I=1,N"
    /// and "DO 10, I=1,N" both give label 10 and control "I=1,N".
    /// </summary>
    private readonly Regex DoRegex
        = new Regex(@"^DO +(\d+) *,?(.*)$", RegexOptions.IgnoreCase);

    /// <summary>
    /// Accepts both GOTO and GO TO with a numeric label.
    /// </summary>
    private readonly Regex GotoRegex
        = new Regex(@"^GO *TO +(\d+)$", RegexOptions.IgnoreCase);

    private readonly Regex ReadRegex
        = new Regex(@"^READ *\((.+)\).*$", RegexOptions.IgnoreCase);

    /// <summary>
    /// A comma is required before the keyword, so a specifier written first in the list is not
    /// found; the same holds for END= and EOR=.
    /// </summary>
    private readonly Regex ReadErrRegex
        = new Regex(@", *ERR=(\d+)", RegexOptions.IgnoreCase);

    private readonly Regex ReadEndRegex
        = new Regex(@", *END=(\d+)", RegexOptions.IgnoreCase);

    private readonly Regex ReadEorRegex
        = new Regex(@", *EOR=(\d+)", RegexOptions.IgnoreCase);

    private IContentHandler contentHandler = null;
    private IErrorHandler errorHandler = null;

    /// <summary>
    /// Set by each call to Parse and read by ReadLine through DoReadLine.
    /// </summary>
    private TextReader reader;

    /// <summary>
    /// This number doesn't correspond to the label on a line.
    /// </summary>
    public const int NullLabel = 0;

    /// <summary>
    /// Zero-based index of column 6; indices 0 to 4 are the label field.
    /// </summary>
    private const int ContinuationCharPos = 5;

    /// <summary>
    /// Number of the last physical line consumed; a continued statement leaves it on its final
    /// line.
    /// </summary>
    private int lineNumber = 0;
    /// <summary>
    /// One-line lookahead, which is null at end of input.
    /// </summary>
    private String nextLine;
  }
}
