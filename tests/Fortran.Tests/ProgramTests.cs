/*
 * Runs the FortranDiagram program end to end on a two-routine source file in a fresh temporary
 * folder. It then checks that a non-empty .dot and .png file exists for each routine name.
 */
using System.IO;

using FortranDiagram;
using Xunit;

namespace Fortran.Tests
{
  public class ProgramTests
  {
    [Fact]
    public void WritesDotAndPngForEachRoutine()
    {
      string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
      Directory.CreateDirectory(folder);
      string current = Directory.GetCurrentDirectory();
      try
      {
        File.WriteAllLines(Path.Combine(folder, "two.f"), new string[] {
            "      PROGRAM MAIN",
            "      CALL SUB",
            "      END",
            "      SUBROUTINE SUB",
            "      RETURN",
            "      END"});
        // The output files are expected in the working directory, so the test switches to the
        // folder and restores the old directory in finally before deleting the folder.
        Directory.SetCurrentDirectory(folder);
        // The program's arguments are one string array, so it is wrapped in an object array for
        // Invoke.
        typeof(TreeBuilder).Assembly.EntryPoint.Invoke(null, new object[] {new string[] {"two.f"}});
        foreach (string name in new string[] {"MAIN.dot", "MAIN.png", "SUB.dot", "SUB.png"})
          Assert.True(new FileInfo(Path.Combine(folder, name)).Length > 0, name);
      }
      finally
      {
        Directory.SetCurrentDirectory(current);
        Directory.Delete(folder, true);
      }
    }
  }
}
