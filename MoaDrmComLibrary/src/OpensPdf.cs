/*
 * Opens a PDF through the shared EPUB open call, passing true as the last argument where the EPUB
 * and folder classes pass false. The result is kept in this class's own PDF-typed field, and the
 * other members cast it back for the shared native calls. Only isEncrypted uses a PDF-specific
 * call. Dispose releases this handle first, then the base release.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security;

public class OpensPdf : OpensEpub
{
    unsafe private OpensNative.OPSPdf* mOpensPdf;

    private unsafe void releaseNative()
    {
        if (this.mOpensPdf != null)
        {
            OpensNative.OPSEPub_destroy((OpensNative.OPSEPub*)this.mOpensPdf);
            OpensNative.delete(this.mOpensPdf);
            this.mOpensPdf = null;
        }
    }

    public unsafe override OpensResult open(string path, string license)
    {
        this.releaseNative();
        this.mOpensPdf = (OpensNative.OPSPdf*)OpensNative.OPSEPub_open(path, license, true);
        return this.getLastError();
    }

    public unsafe OpensPdfResource getResource()
    {
        // Passes null as the path and reinterprets the returned resource pointer as a PDF
        // resource, which the new wrapper then owns.
        return new OpensPdfResource((OpensNative.OPSPDFResource*)OpensNative.OPSEPub_getResource((OpensNative.OPSEPub*)this.mOpensPdf, null));
    }

    public unsafe OpensResult close()
    {
        return (OpensResult)(uint)OpensNative.OPSEPub_close((OpensNative.OPSEPub*)this.mOpensPdf);
    }

    public unsafe OpensLicenseDoc getLicenseDoc()
    {
        return new OpensLicenseDoc(OpensNative.OPSEPub_getLicenseDoc((OpensNative.OPSEPub*)this.mOpensPdf));
    }

    /// <summary>
    /// The only member here that calls a PDF-specific native function rather than a shared EPUB
    /// one.
    /// </summary>
    public unsafe bool isEncrypted()
    {
        return OpensNative.OPSPdf_isEncrypted(this.mOpensPdf);
    }

    public unsafe OpensResult getLastError()
    {
        return (OpensResult)(uint)this.mOpensPdf->mLastError;
    }

    public unsafe bool isOpen()
    {
        return this.mOpensPdf->mFlags != 0;
    }

    public int getVersion()
    {
        return 16781312;
    }

    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            try
            {
                this.releaseNative();
            }
            finally
            {
                base.Dispose(true);
            }
        }
        else
            base.Dispose(false);
    }
}
