/*
 * Covers two window behaviours. FormCheckUpdates is pointed at a temporary version file through
 * the UrlUpdates setting, and its label is checked for newer, equal, older and overridden
 * versions. The built program is started twice under mono, and the second start must exit while
 * the first holds the lock file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace CyvoDor.Tests
{
    /// <summary>
    /// Jobs of the window: the update check and the start of a second instance (run under Xvfb, README).
    /// </summary>
    public class WindowTests
    {
        [Theory]
        [InlineData("99.0.0.0", "Istnieje nowsza wersja aplikacji SYMERA.Quavelio.")]
        [InlineData(null, "Uruchomiono najnowszą wersję aplikacji.")]
        [InlineData("0.0.0.0", "Uruchomiono nieprawidłową wersję aplikacji.")]
        [InlineData("3.0.1234.5678", "Uruchomiono najnowszą wersję aplikacji.", "3.0.1234.5678")]
        public void UpdateCheckComparesTheServersVersionWithTheProgramsOwn(string onServer, string shown, string running = null)
        {
            // Writing the program's own version when onServer is null makes server and program
            // agree.
            string own = typeof(FormMain).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;
            // A GUID in the name keeps concurrent runs from sharing a version file.
            string file = Path.Combine(Path.GetTempPath(), "cyvodor-version-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(file, "<application><version>" + (onServer ?? own) + "</version></application>");
            Properties.Settings.Default["UrlUpdates"] = new Uri(file).AbsoluteUri;
            try
            {
                using (FormCheckUpdates form = new FormCheckUpdates(null, false))
                {
                    if (running != null)
                    {
                        // The private version field is overwritten and VersionInformation run
                        // again, so the comparison uses this string instead of the assembly's
                        // version.
                        typeof(FormCheckUpdates).GetField("version", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, running);
                        typeof(FormCheckUpdates).GetMethod("VersionInformation", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
                    }
                    Assert.Equal(shown, form.Controls.Find("labelInformation", true)[0].Text);
                }
            }
            finally
            {
                // Reload drops the in-memory URL so later tests read the saved settings.
                Properties.Settings.Default.Reload();
                File.Delete(file);
            }
        }

        static Process Start(string exe)
        {
            // Quoting keeps a path with spaces as one argument to mono.
            return Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(exe) });
        }

        /// <summary>
        /// True once another process holds the lock SingleInstance takes.
        /// </summary>
        static bool Held(string lockFile)
        {
            try
            {
                // Shared access lets the probe open the file while the program has it open; Lock
                // throws IOException if another process holds byte 0, and Unlock releases the
                // probe's own lock at once. Any IOException, including one from opening, counts as
                // held.
                using (FileStream stream = new FileStream(lockFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    stream.Lock(0, 1);
                    stream.Unlock(0, 1);
                }
                return false;
            }
            catch (IOException)
            {
                return true;
            }
        }

        [Fact]
        public void ASecondStartOpensNoSecondWindow()
        {
            string exe = typeof(FormMain).Assembly.Location;
            string lockFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CyvoDor.lock");
            using (Process first = Start(exe))
            {
                try
                {
                    // Waits up to 600 times 200 ms, two minutes, for the lock, stopping early if
                    // the first process exits.
                    for (int i = 0; i < 600 && !first.HasExited && !Held(lockFile); i++)
                        Thread.Sleep(200);
                    Assert.True(Held(lockFile), "the first start holds the lock while its window is open");

                    using (Process second = Start(exe))
                    {
                        bool ended = second.WaitForExit(60000);
                        // A second start still running after a minute is killed so it cannot
                        // outlive the test.
                        if (!ended)
                            second.Kill();
                        Assert.True(ended, "the second start ends without a window");
                    }
                    Assert.False(first.HasExited);
                }
                finally
                {
                    // Ending the first process frees its lock before the next test starts.
                    if (!first.HasExited)
                        first.Kill();
                    first.WaitForExit();
                }
            }
        }
    }
}
