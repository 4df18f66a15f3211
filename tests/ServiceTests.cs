/*
 * Exercises two host services through script commands: the application container parser and the
 * platform-specific file dialog. Each test writes its input files into a new random folder under
 * the temp path and passes their paths to the script.
 */
using System.IO;
using Xunit;

namespace Tests
{
    public class ServiceTests
    {
        /// <summary>
        /// A random file name gives each test its own folder, so file listings see only the files
        /// this test wrote.
        /// </summary>
        private static string MakeFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void ParserServiceReadsTheContainerInformation()
        {
            string folder = MakeFolder();
            // The parser prints the root Application element's Name, Version and PlatformType
            // attributes. A file whose root has a different name is reported as not an application
            // container.
            File.WriteAllText(Path.Combine(folder, "engine.xml"), "<Application Name=\"Engine\" Version=\"2.1\" PlatformType=\"Pc\" />");
            File.WriteAllText(Path.Combine(folder, "other.xml"), "<Other />");
            using (var run = new HostRun())
            {
                Assert.Contains("Application Engine version 2.1 for Pc", run.Run("parse " + Path.Combine(folder, "engine.xml")));
                Assert.Contains("Error: No application container", run.Run("parse " + Path.Combine(folder, "other.xml")));
            }
        }

        [Fact]
        public void FileDialogReturnsTheFilesOfTheChosenTypes()
        {
            string folder = MakeFolder();
            // The files are written out of alphabetical order. The expected "a.sdf, b.sdf" shows
            // that results come back sorted.
            foreach (string name in new[] { "b.sdf", "a.sdf", "c.a2l", "d.txt" })
            {
                File.WriteAllText(Path.Combine(folder, name), string.Empty);
            }
            using (var run = new HostRun())
            {
                // The single-choice Application dialog returns only a.sdf. Stripping carriage
                // returns lets the trailing newline prove that no other file follows.
                Assert.Contains("File dialog OK: a.sdf\n", run.Run("filedialog Application " + folder).Replace("\r", string.Empty));
                // With two types and the multi flag, every .sdf and .a2l file is returned and
                // d.txt is left out.
                Assert.Contains("File dialog OK: a.sdf, b.sdf, c.a2l", run.Run("filedialog Application,Variables " + folder + " * multi"));
                // The Data type matches none of the written files and gives a Cancel result.
                Assert.Contains("File dialog Cancel: ", run.Run("filedialog Data " + folder));
            }
        }
    }
}
