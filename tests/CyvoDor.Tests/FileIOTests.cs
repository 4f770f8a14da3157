/*
 * Tests FileIO's helpers: MIME type and icon chosen by extension, URL validation, opening a file
 * through the desktop opener and downloading over HTTP. The opener test puts a fake xdg-open first
 * on PATH that records its argument, and the download test serves one canned HTTP reply from a
 * loopback listener, so neither needs anything outside the machine.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace CyvoDor.Tests
{
    public class FileIOTests
    {
        [Fact]
        public void EachFileTypeGetsItsMimeTypeAndIcon()
        {
            // The extension matches case-insensitively, so .PDF still gives application/pdf; an
            // unknown one falls back to application/octet-stream.
            Assert.Equal("application/pdf", FileIO.FileMimeType("/home/jan/umowa.PDF"));
            Assert.Equal("text/plain", FileIO.FileMimeType("/home/jan/notatka.txt"));
            Assert.Equal("application/octet-stream", FileIO.FileMimeType("/home/jan/dane.nieznane"));

            // Icons are compared as base64 PNG text, so three distinct strings mean three distinct
            // images.
            string[] icons = { Png(FileIO.FileIcon("umowa.pdf", false)), Png(FileIO.FileIcon("notatka.txt", false)), Png(FileIO.FileIcon("dane.nieznane", false)) };
            Assert.Equal(3, new HashSet<string>(icons).Count);
            // The bool picks the size: false gives a 32-pixel icon, true a 16-pixel one.
            Assert.Equal(32, FileIO.FileIcon("umowa.pdf", false).Width);
            Assert.Equal(16, FileIO.FileIcon("umowa.pdf", true).Width);
        }

        [Fact]
        public void OnlyWellFormedAddressesAreAccepted()
        {
            Assert.True(FileIO.ValidUrl("http://127.0.0.1:8180/ca.crl"));
            // A space in the path makes the address invalid.
            Assert.False(FileIO.ValidUrl("http://127.0.0.1:8180/lista crl"));
        }

        [Fact]
        public void AReferenceGoesToTheDesktopsOpenerByItsRealPath()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cyvodor-open-" + Guid.NewGuid().ToString("N"))).FullName;
            string opened = Path.Combine(folder, "opened"), path = Environment.GetEnvironmentVariable("PATH");
            // The script writes a temporary name and renames it, so the polling below never reads
            // a half-written file.
            File.WriteAllText(Path.Combine(folder, "xdg-open"), "#!/bin/sh\necho \"$1\" > " + opened + ".new && mv " + opened + ".new " + opened + "\n");
            Pki.Run("chmod", "+x " + Path.Combine(folder, "xdg-open"));
            File.WriteAllText(Path.Combine(folder, "a.txt"), "Umowa");
            // PATH is joined with a colon, so this test expects a Unix-like system.
            Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
            try
            {
                using (SignTests.MessageBoxCloser())
                    FileIO.FileOpen(folder + "\\a.txt");
                // Up to 50 polls of 100 ms, five seconds in all, because the opener may finish
                // after FileOpen returns.
                for (int i = 0; i < 50 && !File.Exists(opened); i++)
                    System.Threading.Thread.Sleep(100);
                Assert.Equal(Path.Combine(folder, "a.txt") + "\n", File.ReadAllText(opened));
            }
            finally
            {
                // The environment is process-wide, so PATH is restored even when an assertion
                // fails.
                Environment.SetEnvironmentVariable("PATH", path);
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Content-Length 100 with a five-byte body ends early when the server closes, so that
        /// download must return false instead of a short file.
        /// </summary>
        [Theory]
        [InlineData("Content-Length: 5", "Umowa")]
        [InlineData("Transfer-Encoding: chunked", "5\r\nUmowa\r\n0\r\n")]
        [InlineData("Content-Length: 100", "Umowa")]
        public void ADownloadReadsTheWholeBodyOrFails(string header, string body)
        {
            TcpListener server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            Task.Run(() =>
            {
                using (TcpClient client = server.AcceptTcpClient())
                {
                    StreamReader request = new StreamReader(client.GetStream());
                    // Reads the request headers up to the blank line before replying.
                    while (request.ReadLine() != "") { }
                    // Each reply ends with an extra CRLF after the body; with Content-Length 5 it
                    // lies past the body and must not end up in data.
                    byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nConnection: close\r\n" + header + "\r\n\r\n" + body + "\r\n");
                    client.GetStream().Write(reply, 0, reply.Length);
                }
                server.Stop();
            });
            byte[] data = null;
            // Port 0 let the system pick a free port; LocalEndpoint gives the one picked.
            Task<bool> download = Task.Run(() => FileIO.FileDownload("http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port + "/umowa.txt", ref data, null));

            Assert.True(download.Wait(20000), "the download ends");
            // Only the Content-Length 100 case expects false.
            Assert.Equal(!header.EndsWith("100"), download.Result);
            if (download.Result)
                Assert.Equal("Umowa", Encoding.ASCII.GetString(data));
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
