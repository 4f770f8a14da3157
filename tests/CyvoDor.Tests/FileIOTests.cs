using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace CyvoDor.Tests
{
    public class FileIOTests
    {
        [Fact]
        public void EachFileTypeGetsItsMimeTypeAndIcon()
        {
            Assert.Equal("application/pdf", FileIO.FileMimeType("/home/jan/umowa.PDF"));
            Assert.Equal("text/plain", FileIO.FileMimeType("/home/jan/notatka.txt"));
            Assert.Equal("application/octet-stream", FileIO.FileMimeType("/home/jan/dane.nieznane"));

            string[] icons = { Png(FileIO.FileIcon("umowa.pdf", false)), Png(FileIO.FileIcon("notatka.txt", false)), Png(FileIO.FileIcon("dane.nieznane", false)) };
            Assert.Equal(3, new HashSet<string>(icons).Count);
            Assert.Equal(32, FileIO.FileIcon("umowa.pdf", false).Width);
            Assert.Equal(16, FileIO.FileIcon("umowa.pdf", true).Width);
        }

        [Fact]
        public void OnlyWellFormedAddressesAreAccepted()
        {
            Assert.True(FileIO.ValidUrl("http://127.0.0.1:8180/ca.crl"));
            Assert.False(FileIO.ValidUrl("http://127.0.0.1:8180/lista crl"));
        }

        [Fact]
        public void AReferenceGoesToTheDesktopsOpenerByItsRealPath()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cyvodor-open-" + Guid.NewGuid().ToString("N"))).FullName;
            string opened = Path.Combine(folder, "opened"), path = Environment.GetEnvironmentVariable("PATH");
            File.WriteAllText(Path.Combine(folder, "xdg-open"), "#!/bin/sh\necho \"$1\" > " + opened + ".new && mv " + opened + ".new " + opened + "\n");
            Pki.Run("chmod", "+x " + Path.Combine(folder, "xdg-open"));
            File.WriteAllText(Path.Combine(folder, "a.txt"), "Umowa");
            Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
            try
            {
                using (SignTests.MessageBoxCloser())
                    FileIO.FileOpen(folder + "\\a.txt");
                for (int i = 0; i < 50 && !File.Exists(opened); i++)
                    System.Threading.Thread.Sleep(100);
                Assert.Equal(Path.Combine(folder, "a.txt") + "\n", File.ReadAllText(opened));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                Directory.Delete(folder, true);
            }
        }

        static string Png(Icon icon)
        {
            using (MemoryStream png = new MemoryStream())
            {
                icon.ToBitmap().Save(png, ImageFormat.Png);
                return Convert.ToBase64String(png.ToArray());
            }
        }
    }
}
