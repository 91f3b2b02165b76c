/*
 * Takes ownership of a native license document pointer passed in by the getLicenseDoc methods. It
 * exposes the document's error and open state, then closes and deletes the document on Dispose.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security;

public class OpensLicenseDoc : IDisposable
{
    unsafe private OpensNative.OPSLicenseDoc* mLicenseDoc;

    unsafe public OpensLicenseDoc(OpensNative.OPSLicenseDoc* o)
    {
        this.mLicenseDoc = o;
    }

    private unsafe void releaseNative()
    {
        if (this.mLicenseDoc != null)
        {
            // Close comes before delete; the null check and the reset below make a second Dispose
            // do nothing.
            OpensNative.OPSLicenseDoc_close(this.mLicenseDoc);
            OpensNative.delete(this.mLicenseDoc);
            this.mLicenseDoc = null;
        }
    }

    public unsafe OpensResult getLastError()
    {
        return (OpensResult)(uint)this.mLicenseDoc->mLastError;
    }

    public unsafe bool isOpen()
    {
        // Open means the native flags field is nonzero; the pointer must still be live.
        return this.mLicenseDoc->mFlags != 0;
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
