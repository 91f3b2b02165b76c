/*
 * Owns one native EPUB handle opened from a path and a license, and hands out resources and the
 * license document as separate wrappers that own their native objects. Status comes from the
 * handle's own error and flag fields. open replaces any earlier handle, so one instance can be
 * reopened, and Dispose destroys and deletes the current handle.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security;

public class OpensEpub : IDisposable
{
    unsafe private OpensNative.OPSEPub* mOpensEpub;
    private CallbackAuth mCallbackAuth;

    private unsafe void releaseNative()
    {
        if (this.mOpensEpub != null)
        {
            OpensNative.OPSEPub_destroy(this.mOpensEpub);
            OpensNative.delete(this.mOpensEpub);
            this.mOpensEpub = null;
        }
    }

    public unsafe virtual OpensResult open(string path, string license)
    {
        // Frees any handle from an earlier open before the new pointer overwrites the field.
        this.releaseNative();
        this.mOpensEpub = OpensNative.OPSEPub_open(path, license, false);
        // The result comes from the new handle's error field, not from the open call's return.
        return this.getLastError();
    }

    public unsafe virtual OpensResource getResource(string path)
    {
        return new OpensResource(OpensNative.OPSEPub_getResource(this.mOpensEpub, path));
    }

    public unsafe OpensResult close()
    {
        return (OpensResult)OpensNative.OPSEPub_close(this.mOpensEpub);
    }

    public unsafe bool isOpensDRM()
    {
        return OpensNative.OPSEPub_isOpensDRM(this.mOpensEpub);
    }

    public unsafe OpensLicenseDoc getLicenseDoc()
    {
        return new OpensLicenseDoc(OpensNative.OPSEPub_getLicenseDoc(this.mOpensEpub));
    }

    public unsafe OpensResult getLastError()
    {
        return (OpensResult)(uint)this.mOpensEpub->mLastError;
    }

    public unsafe bool isOpen()
    {
        return this.mOpensEpub->mFlags != 0;
    }

    public int getVersion()
    {
        // Fixed value, not read from the native library.
        return 16781312;
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
            this.releaseNative();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
