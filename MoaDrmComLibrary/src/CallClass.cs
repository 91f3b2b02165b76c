/*
 * Gives COM clients a facade of strings and numbers over the engine wrappers for activation,
 * downloading a licensed publication, and opening EPUBs, unpacked EPUB folders and PDFs. One
 * instance holds a single current EPUB-or-folder object and a single PDF object, so reads go to
 * the book most recently opened on that side. A licence stored by OpenEpub_SetLicenseData is used
 * whenever an open call gets a null or empty licence, for PDFs as well as EPUBs.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace MoaDrmComLibrary
{
    /// <summary>
    /// The fixed Guid is the COM class identity, and ClassInterfaceType.None exposes only
    /// ICallClass to COM clients.
    /// </summary>
    [Guid("5F2C8E41-7B3A-4D9E-A6C1-2E8B4F9D0A73")]
    [ClassInterface(ClassInterfaceType.None)]
    public class CallClass : ICallClass
    {
        private String mLicenseData = "";
        private OpensEpub mEpub = new OpensEpub();
        private OpensPdf mPdf = new OpensPdf();

        public void ShowMoaMessage()
        {
            AssemblyName name = Assembly.GetExecutingAssembly().GetName();
            MessageBox.Show(name.Name + " " + name.Version, name.Name);
        }

        public void ShowMoaMessage2()
        {
            MessageBox.Show("OpensNative " + this.mEpub.getVersion(), "MoaDrmComLibrary");
        }

        public String DoActivation(String _userID)
        {
            // Server and port come from the app config, and the port must parse as an int or the
            // call throws.
            using (CSActUser user = new CSActUser())
                return user.doActivation(_userID, ConfigurationManager.AppSettings["ActivationUrl"], int.Parse(ConfigurationManager.AppSettings["ActivationPort"])).ToString();
        }

        public String ContentsDownload(String firstLicense, String downloadPath, String contentsKey, String ownerCode)
        {
            OpensLicenseLinkItem publication;
            // A licence with no publication link returns notFound before any request is made.
            if (!JsonConvert.DeserializeObject<OpensLicenseLink>(firstLicense).links.TryGetValue("publication", out publication))
                return OpensResult.notFound.ToString();
            try
            {
                using (WebClient client = new WebClient())
                {
                    // WebClient appends these as query parameters to the publication URL; any
                    // WebException, whether an HTTP error or an unreachable host, comes back as
                    // notFound.
                    client.QueryString.Add("contentsKey", contentsKey);
                    client.QueryString.Add("ownerCode", ownerCode);
                    client.DownloadFile(publication.href, downloadPath);
                }
            }
            catch (WebException)
            {
                return OpensResult.notFound.ToString();
            }
            return OpensResult.success.ToString();
        }

        public int OpenEpub_OpenEPUB(String epubPath, String jsonData)
        {
            this.mEpub.Dispose();
            // An existing directory opens as an unpacked folder; any other path, including a
            // missing one, goes to OpensEpub, whose open reports notFound.
            this.mEpub = Directory.Exists(epubPath) ? new OpensFolder() : new OpensEpub();
            return (int)this.mEpub.open(epubPath, String.IsNullOrEmpty(jsonData) ? this.mLicenseData : jsonData);
        }

        public void OpenEpub_SetLicenseData(String _licenseData)
        {
            this.mLicenseData = _licenseData;
        }

        public String OpenEpub_ReadData(String resourcePath, String savePath)
        {
            using (OpensResource resource = this.mEpub.getResource(resourcePath))
            {
                if (!resource.isOpen())
                    return resource.getLastError().ToString();
                // The whole resource is read in one call into a buffer of its size, then written
                // over savePath.
                byte[] buffer = new byte[resource.getSize()];
                resource.read(buffer);
                File.WriteAllBytes(savePath, buffer);
                return OpensResult.success.ToString();
            }
        }

        public void OpenPDF(String pdfPath, String jsonData)
        {
            this.mPdf.open(pdfPath, String.IsNullOrEmpty(jsonData) ? this.mLicenseData : jsonData);
        }

        public ulong OpenPDF_ReadPdfData(ref byte[] buffer)
        {
            using (OpensPdfResource resource = this.mPdf.getResource())
            {
                buffer = new byte[resource.getSize()];
                return (ulong)resource.read(buffer);
            }
        }
    }
}
