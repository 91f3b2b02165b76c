/*
 * Runs CallClass against the stub engine, with a local python3 http.server on the configured
 * activation port answering activation and download requests. Books, PDFs and folders come from
 * the WrapperTests helpers, and each server test serves its own throwaway folder.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using MoaDrmComLibrary;
using Xunit;

public class CallClassTests
{
    private static readonly string Port = ConfigurationManager.AppSettings["ActivationPort"];
    private readonly ICallClass moa = new CallClass();

    /// <summary>
    /// Runs the test while the stand-in server serves the folder.
    /// </summary>
    private static void Serve(string folder, Action test)
    {
        Process server = Process.Start(new ProcessStartInfo("python3", "-m http.server " + Port + " --bind 127.0.0.1 --directory " + folder) { UseShellExecute = false });
        try
        {
            // Polls up to 100 times, 100 ms apart (about 10 s), until the port accepts a
            // connection; if it never does, the test still runs.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", int.Parse(Port)).Close();
                    break;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            test();
        }
        finally
        {
            // Killed in finally so the server stops even when an assertion throws, and awaited so
            // the port is free for the next Serve.
            server.Kill();
            server.WaitForExit();
        }
    }

    [Fact]
    public void ActivatesOnlyAUserTheServerKnows()
    {
        string folder = WrapperTests.Folder();
        Directory.CreateDirectory(Path.Combine(folder, "activation"));
        // The engine asks for /activation/<user>. This empty file gives alice a 200, while bob's
        // 404 is still an HTTP answer and so becomes activationRefused.
        File.WriteAllText(Path.Combine(folder, "activation/alice"), "");
        Serve(folder, () =>
        {
            Assert.Equal("success", moa.DoActivation("alice"));
            Assert.Equal("activationRefused", moa.DoActivation("bob"));
        });
        // With the server stopped there is no response at all, which gives networkError.
        Assert.Equal("networkError", moa.DoActivation("alice"));
    }

    [Fact]
    public void DownloadsThePublicationOfTheLicence()
    {
        string folder = WrapperTests.Folder(), saved = Path.GetTempFileName();
        string license = "{\"links\": {\"publication\": {\"href\": \"http://127.0.0.1:" + Port + "/a.txt\"}}}";
        Serve(folder, () =>
        {
            Assert.Equal("success", moa.ContentsDownload(license, saved, "key", "owner"));
            Assert.Equal("0123456789", File.ReadAllText(saved));
            Assert.Equal("notFound", moa.ContentsDownload(license.Replace("a.txt", "b.txt"), saved, "key", "owner"));
        });
        Assert.Equal("notFound", moa.ContentsDownload("{\"links\": {}}", saved, "key", "owner"));
    }

    [Fact]
    public void ReadsAnEpubOrFolderUnderTheLicenceSetOrGiven()
    {
        string saved = Path.GetTempFileName();
        moa.OpenEpub_SetLicenseData(WrapperTests.Future);
        Assert.Equal(0, moa.OpenEpub_OpenEPUB(WrapperTests.Book(true), ""));
        Assert.Equal("success", moa.OpenEpub_ReadData("OEBPS/text.xhtml", saved));
        Assert.Equal("<p>text</p>", File.ReadAllText(saved));
        // A licence passed directly overrides the stored one, and the failed open replaces the
        // book, so the read after it finds nothing.
        Assert.Equal((int)OpensResult.licenseExpired, moa.OpenEpub_OpenEPUB(WrapperTests.Book(true), "{\"rights\": {\"end\": \"2001-01-01\"}}"));
        Assert.Equal("notFound", moa.OpenEpub_ReadData("OEBPS/text.xhtml", saved));
        Assert.Equal(0, moa.OpenEpub_OpenEPUB(WrapperTests.Folder(), ""));
        Assert.Equal("success", moa.OpenEpub_ReadData("a.txt", saved));
        Assert.Equal("0123456789", File.ReadAllText(saved));
    }

    [Fact]
    public void ReadsThePdfOpened()
    {
        byte[] buffer = null;
        Assert.Equal(0ul, moa.OpenPDF_ReadPdfData(ref buffer));
        string pdf = WrapperTests.Pdf("");
        moa.OpenPDF(pdf, "");
        // 16 bytes: the 9 of %PDF-1.4 and its newline, plus the 7 of newline, %%EOF and newline.
        Assert.Equal(16ul, moa.OpenPDF_ReadPdfData(ref buffer));
        Assert.Equal(File.ReadAllBytes(pdf), buffer);
    }
}
