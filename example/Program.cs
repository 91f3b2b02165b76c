/*
 * The first argument picks the command and the later ones are read by position; for example, epub
 * BOOK LICENCE ENTRY OUT opens BOOK, extracts ENTRY to OUT and prints both results. An unknown
 * command does nothing.
 */
using System;
using System.IO;
using MoaDrmComLibrary;

/// <summary>
/// Plays the host program: creates the COM class and runs one command from the arguments.
/// </summary>
public static class Program
{
    private static String license(String path)
    {
        // A licence path of - means no licence, and the empty string makes CallClass fall back to
        // its stored licence.
        return path == "-" ? "" : File.ReadAllText(path);
    }

    public static void Main(String[] args)
    {
        ICallClass moa = new CallClass();
        switch (args[0])
        {
            case "message":
                moa.ShowMoaMessage();
                break;
            case "message2":
                moa.ShowMoaMessage2();
                break;
            case "activate":
                Console.WriteLine(moa.DoActivation(args[1]));
                break;
            case "download":
                Console.WriteLine(moa.ContentsDownload(File.ReadAllText(args[1]), args[2], args[3], args[4]));
                break;
            case "epub":
                moa.OpenEpub_SetLicenseData(license(args[2]));
                // The open result comes back as a number, and the cast prints its OpensResult
                // name.
                Console.WriteLine((OpensResult)moa.OpenEpub_OpenEPUB(args[1], ""));
                Console.WriteLine(moa.OpenEpub_ReadData(args[3], args[4]));
                break;
            case "pdf":
                moa.OpenPDF(args[1], license(args[2]));
                byte[] buffer = null;
                ulong count = moa.OpenPDF_ReadPdfData(ref buffer);
                File.WriteAllBytes(args[3], buffer);
                Console.WriteLine(count);
                break;
        }
    }
}
