using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CyvoDor.Tests
{
    /// <summary>
    /// The test PKI that stubs/pki.sh makes in stubs/data (stubs/services.sh runs it).
    /// </summary>
    static class Pki
    {
        public static readonly string Data = System.IO.Path.GetFullPath(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/data"));

        public static string Path(string name) { return System.IO.Path.Combine(Data, name); }

        public static X509Certificate2 Certificate(string name) { return new X509Certificate2(Path(name + ".cer")); }

        /// <summary>
        /// Puts the signer's certificate with its key into CurrentUser My and the CA into CurrentUser Root,
        /// as a user does with certmgr.
        /// </summary>
        public static X509Certificate2 ImportSigner()
        {
            Run("certmgr", "-add -c Trust " + Path("ca.crt"));
            Run("certmgr", "-add -c My " + Path("signer.crt"));
            Run("certmgr", "-importKey -c -p test My " + Path("signer.pfx"));
            return Certificate("signer");
        }

        public static void Run(string file, string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true }))
            {
                process.StandardInput.Close();
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
            }
        }
    }
}
