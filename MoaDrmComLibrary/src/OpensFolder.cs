/*
 * Reuses the EPUB open call for folders. It keeps the handle in its own folder-typed field and
 * casts it back to the EPUB type for each native call. Its release closes the handle rather than
 * destroying it. The base field is never set here, so Dispose releases this handle first and then
 * runs the base release.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security;

public class OpensFolder : OpensEpub
{
    unsafe private OpensNative.OPSFolder* mOpensFolder;

    private unsafe void releaseNative()
    {
        if (this.mOpensFolder != null)
        {
            OpensNative.OPSFolder_close(this.mOpensFolder);
            OpensNative.delete(this.mOpensFolder);
            this.mOpensFolder = null;
        }
    }

    public unsafe override OpensResult open(string path, string license)
    {
        this.releaseNative();
        this.mOpensFolder = (OpensNative.OPSFolder*)OpensNative.OPSEPub_open(path, license, false);
        return this.getLastError();
    }

    public unsafe override OpensResource getResource(string path)
    {
        return new OpensResource(OpensNative.OPSEPub_getResource((OpensNative.OPSEPub*)this.mOpensFolder, path));
    }

    /// <summary>
    /// Not virtual in OpensEpub, so this hides the base close: through an OpensEpub reference the
    /// base version runs on the base field instead.
    /// </summary>
    public unsafe OpensResult close()
    {
        return (OpensResult)(uint)OpensNative.OPSEPub_close((OpensNative.OPSEPub*)this.mOpensFolder);
    }

    public unsafe OpensLicenseDoc getLicenseDoc()
    {
        return new OpensLicenseDoc(OpensNative.OPSEPub_getLicenseDoc((OpensNative.OPSEPub*)this.mOpensFolder));
    }

    public unsafe OpensResult getLastError()
    {
        return (OpensResult)(uint)this.mOpensFolder->mLastError;
    }

    public unsafe bool isOpen()
    {
        return this.mOpensFolder->mFlags != 0;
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
            // The finally makes sure the base release still runs when releasing this handle
            // throws.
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
