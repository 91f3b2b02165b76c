/*
 * Wraps one native activation object for its whole lifetime: the constructor creates it,
 * doActivation sends a user id, password, server URL and port to the native activation call,
 * getLastError reads the object's error field, and Dispose frees it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security;

public partial class CSActUser : IDisposable
{
    /// <summary>
    /// Set to null after release, and every other method dereferences it, so none may run after
    /// Dispose.
    /// </summary>
    unsafe private OpensNative.OPSActUser* mActUser;

    unsafe public CSActUser()
    {
        this.mActUser = OpensNative.OPSActUser_create();
    }

    private unsafe void releaseNative()
    {
        if (this.mActUser != null)
        {
            OpensNative.OPSActUser_free(this.mActUser);
            OpensNative.delete(this.mActUser);
            this.mActUser = null;
        }
    }

    public OpensResult doActivation(string userId, string url, int port)
    {
        // Forwards to the four-argument overload with an empty password.
        return this.doActivation(userId, "", url, port);
    }

    public unsafe OpensResult doActivation(string userId, string password, string url, int port)
    {
        return (OpensResult)OpensNative.OPSActUser_activate(this.mActUser, userId, password, url, port);
    }

    public unsafe OpensResult getLastError()
    {
        return (OpensResult)(uint)this.mActUser->mLastError;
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
