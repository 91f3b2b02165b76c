/*
 * Owns a native PDF resource and gives stream-like access to it: read fills a managed buffer, seek
 * moves the position and getSize reports the length. Status comes from the native errno and flags
 * fields. Every call casts the pointer to the general resource type, so this class shares its
 * native routines with OpensResource.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security;

public class OpensPdfResource : IDisposable
{
    unsafe private OpensNative.OPSPDFResource* mPdfResource;

    unsafe public OpensPdfResource(OpensNative.OPSPDFResource* o)
    {
        this.mPdfResource = o;
    }

    private unsafe void releaseNative()
    {
        if (this.mPdfResource != null)
        {
            OpensNative.OPSResource_destroy((OpensNative.OPSResource*)this.mPdfResource);
            OpensNative.delete(this.mPdfResource);
            this.mPdfResource = null;
        }
    }

    public unsafe int read(byte[] buffer)
    {
        return OpensNative.OPSResource_read((OpensNative.OPSResource*)this.mPdfResource, buffer);
    }

    public unsafe OpensResult close()
    {
        return (OpensResult)(uint)OpensNative.OPSResource_close((OpensNative.OPSResource*)this.mPdfResource);
    }

    public unsafe uint seek(int offset, OpensSeek seek)
    {
        int whence;
        // Maps the seek origin to a native whence code: cur is 1, end is 2 and any other value is
        // 0.
        switch (seek)
        {
            case OpensSeek.cur:
                whence = 1;
                break;
            case OpensSeek.end:
                whence = 2;
                break;
            default:
                whence = 0;
                break;
        }
        return (uint)OpensNative.OPSResource_seek((OpensNative.OPSResource*)this.mPdfResource, offset, whence);
    }

    public unsafe uint getSize()
    {
        return OpensNative.OPSResource_getSize((OpensNative.OPSResource*)this.mPdfResource);
    }

    public unsafe OpensResult getLastError()
    {
        return (OpensResult)(uint)this.mPdfResource->mLastErrno;
    }

    public unsafe bool isOpen()
    {
        return this.mPdfResource->mFlags != 0;
    }

    /// <summary>
    /// Returns the owned pointer without handing over ownership; it is deleted on Dispose, so
    /// callers must not keep it past that.
    /// </summary>
    public unsafe OpensNative.OPSPDFResource* getPtr()
    {
        return this.mPdfResource;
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
