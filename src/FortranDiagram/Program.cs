/*
 * Parses the Fortran file named by the first argument, builds a statement tree for each routine,
 * writes each as NAME.dot in the current directory and runs Graphviz dot to render NAME.png beside
 * it. With no argument it does nothing.
 */
using System;
using System.Diagnostics;
using System.IO;

using Fortran;

namespace FortranDiagram
{
  class Program
  {
    static void Main(string[] args)
    {
      if (args.Length == 0)
        return;
      String fileName = args[0];
      TreeBuilder tb = new TreeBuilder();
      Parser p = new Parser(tb, new ErrorHandler());
      using (StreamReader reader = new StreamReader(fileName))
        p.Parse(reader);
      // GOTOs of the last routine are resolved here; each earlier routine was resolved when the
      // next one began.
      tb.ResolveGotos();
      foreach (Subroutine sub in tb.Subroutines)
      {
        // A routine whose name cannot be a file name is skipped with a message.
        if (sub.Name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
        {
          Console.Error.WriteLine("Invalid file name for routine: {0}", sub.Name);
          continue;
        }
        string name = sub.Name + ".dot";
        using (StreamWriter writer = new StreamWriter(name))
          new GraphWriter().Write(writer, sub, name);

        // Both paths are quoted, with embedded quotes escaped, so names with blanks stay one
        // argument each.
        string dotArg = "\"" + name.Replace("\"", "\\\"") + "\"";
        string pngArg = "\"" + (sub.Name + ".png").Replace("\"", "\\\"") + "\"";
        ProcessStartInfo info = new ProcessStartInfo("dot", "-Tpng " + dotArg + " -o " + pngArg);
        info.UseShellExecute = false;
        // Waiting keeps renders one at a time, each finished before the next routine is processed.
        using (Process process = Process.Start(info))
          process.WaitForExit();
      }
    }
  }
}
