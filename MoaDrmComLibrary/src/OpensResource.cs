/*
 * Owns one native EPUB resource from getResource and wraps its read, seek, size, close and status
 * calls. Dispose destroys and deletes the resource, and a second Dispose does nothing because the
 * field is nulled.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security;

public class OpensResource : IDisposable
{
    unsafe private OpensNative.OPSResource* mEpubResource;

    unsafe public OpensResource(OpensNative.OPSResource* o)
    {
        this.mEpubResource = o;
    }

    private unsafe void releaseNative()
    {
        if (this.mEpubResource != null)
        {
            OpensNative.OPSResource_destroy(this.mEpubResource);
            OpensNative.delete(this.mEpubResource);
            this.mEpubResource = null;
        }
    }

    public unsafe int read(byte[] buffer)
    {
        return OpensNative.OPSResource_read(this.mEpubResource, buffer);
    }

    public unsafe OpensResult close()
    {
        return (OpensResult)(uint)OpensNative.OPSResource_close(this.mEpubResource);
    }

    public unsafe uint seek(int offset, OpensSeek seek)
    {
        int whence;
        // Example: seek(-4, OpensSeek.end) calls the native seek with offset -4 and whence 2, and
        // any origin other than cur or end uses 0.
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
        return (uint)OpensNative.OPSResource_seek(this.mEpubResource, offset, whence);
    }

    public unsafe uint getSize()
    {
        return OpensNative.OPSResource_getSize(this.mEpubResource);
    }

    public unsafe OpensResult getLastError()
    {
        // Reads the errno field, unlike the EPUB and license wrappers, which read mLastError.
        return (OpensResult)(uint)this.mEpubResource->mLastErrno;
    }

    public unsafe bool isOpen()
    {
        return this.mEpubResource->mFlags != 0;
    }

    /// <summary>
    /// Exposes the owned pointer for native calls elsewhere; ownership stays here, and the pointer
    /// is invalid after Dispose.
    /// </summary>
    public unsafe OpensNative.OPSResource * getPtr()
    {
        return this.mEpubResource;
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
