/*
 * Runs Program.exe end to end under a pseudo-terminal and checks its files and screen output. Each
 * test writes its input into a private temporary folder, types a key sequence into the program
 * through Run, and then inspects encoded.bmp, decoded.txt or the captured text. Run fails the test
 * unless the program exits with code 0.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using Xunit;

namespace _EnIDe_coder.Tests
{
    // Runs the built Program.exe as a user does: in a pseudo-terminal (Mono's Console.ReadKey needs
    // one), in a new folder, with the given keys typed into its menu.
    public class ProgramTests : IDisposable
    {
        const string Text = "Hello, world!\nThe quick brown fox jumps over the lazy dog.\nzyxa ba\n";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own random folder,
        /// which Dispose removes with all its files.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public ProgramTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        string Run(string keys)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Program.exe");
            // script -qec runs mono inside a pseudo-terminal, discards the typescript into
            // /dev/null, and returns the child's exit code.
            var info = new ProcessStartInfo("script", "-qec \"mono '" + exe + "'\" /dev/null")
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardOutputEncoding = System.Text.Encoding.UTF8,
            };
            info.EnvironmentVariables["TERM"] = "xterm";
            using (Process child = Process.Start(info))
            {
                // Reading starts before any key is written so that a full output pipe cannot block
                // the child while the test waits.
                var output = child.StandardOutput.ReadToEndAsync();
                child.StandardInput.Write(keys);
                // Closing input ends the key stream after the last key.
                child.StandardInput.Close();
                // A run that hangs past 60 seconds is killed, and the assertion below then shows
                // what it printed.
                if (!child.WaitForExit(60000))
                {
                    child.Kill();
                }
                Assert.True(child.HasExited && child.ExitCode == 0, "Program did not exit with 0:\n" + output.Result);
                return output.Result;
            }
        }

        [Fact]
        public void EncodeWritesOneSquareOfRingsPerCharacter()
        {
            File.WriteAllText(Path.Combine(folder, "text.txt"), Text);

            string output = Run("EaX");

            Assert.Contains(Text.Length + " characters", output);
            // 'H' is 72: digits 0, 7 and 2 on the outer ring, the middle ring and the centre.
            using (var picture = new Bitmap(Path.Combine(folder, "encoded.bmp")))
            {
                Assert.Equal(Color.Yellow.ToArgb(), picture.GetPixel(0, 0).ToArgb());
                Assert.Equal(Color.Navy.ToArgb(), picture.GetPixel(1, 1).ToArgb());
                Assert.Equal(Color.Cyan.ToArgb(), picture.GetPixel(2, 2).ToArgb());
            }

            File.WriteAllText(Path.Combine(folder, "text.txt"), "");
            // The leading newline keeps a count such as "10 characters" from matching.
            Assert.Contains("\n0 characters", Run("EaX"));
        }

        [Fact]
        public void DecodeGivesBackTheEncodedText()
        {
            // Characters above code 127 as well, written as UTF-8.
            string text = Text + "Grüße, café, 10 € – “done”\n";
            File.WriteAllText(Path.Combine(folder, "text.txt"), text);

            string output = Run("EaDaX");

            Assert.Equal(text, File.ReadAllText(Path.Combine(folder, "decoded.txt")));
            // The terminal shows each line end as CR LF, so the expected text is converted before
            // searching.
            Assert.Contains(text.Replace("\n", "\r\n"), output);
        }

        [Fact]
        public void MissingFilesAreReportedAndTheMenuGoesOn()
        {
            // No "a" is typed here; it follows only a successful encode.
            string output = Run("EDX");

            Assert.Contains("Text to encode not found", output);
            Assert.Contains("Image to decode not found", output);
        }
    }
}
