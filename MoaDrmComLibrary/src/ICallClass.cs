/*
 * Declares an interface for COM interop covering messages, activation, content download, and EPUB
 * and PDF reading.
 */
using System;
using System.Runtime.InteropServices;

namespace MoaDrmComLibrary
{
    /// <summary>
    /// COM clients bind to this GUID, so changing it breaks them.
    /// </summary>
    [Guid("A0922233-59D4-4C8E-8275-8149D9E107D1")]
    public interface ICallClass
    {
        void ShowMoaMessage();

        void ShowMoaMessage2();

        String DoActivation(String _userID);

        String ContentsDownload(String firstLicense, String downloadPath, String contentsKey, String ownerCode);

        int OpenEpub_OpenEPUB(String epubPath, String jsonData);
        void OpenEpub_SetLicenseData(String _licenseData);
        String OpenEpub_ReadData(String resourcePath, String savePath);

        void OpenPDF(String pdfPath, String jsonData);
        /// <summary>
        /// The buffer is passed by ref, so an implementation may replace the caller's array, not
        /// only fill it.
        /// </summary>
        ulong OpenPDF_ReadPdfData(ref byte[] buffer);
    }
}
