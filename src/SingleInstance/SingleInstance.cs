using System;
using System.IO;
using System.Windows.Forms;

namespace SingleInstance
{
    /// <summary>
    /// Uruchamia okno programu tylko w pierwszej instancji dla danego użytkownika.
    /// </summary>
    public static class SingleInstance
    {
        /// <summary>
        /// Runs the form's message loop while this process holds the lock on the program's lock
        /// file in the user's application data folder; a file lock is honoured across processes
        /// on Windows and under Mono alike, and the system drops it when the process ends. When
        /// another process already holds it, the form is disposed and never shown.
        /// </summary>
        public static void Run(Form form)
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                form.GetType().Assembly.GetName().Name + ".lock");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream lockFile = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                try
                {
                    lockFile.Lock(0, 1);
                }
                catch (IOException)
                {
                    form.Dispose();
                    return;
                }
                Application.Run(form);
                lockFile.Unlock(0, 1);
            }
        }
    }
}
