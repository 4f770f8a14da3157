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
