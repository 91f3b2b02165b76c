/*
 * Holds a native authentication request pointer supplied through setAuthRequest, reads its type
 * and signals completion, but never allocates or frees the request itself.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security;

public class CSAuthRequest : IDisposable
{
    public unsafe OpensNative.AuthRequest* mRequest;

    public CSAuthRequest()
    {

    }

    private void releaseNative()
    {

    }

    public unsafe CSAuthType getType() 
    {
        // Reads the first int of the native request as the auth type, so setAuthRequest must have
        // been called first.
        return (CSAuthType) (*(int*)this.mRequest);
    }

    public unsafe void finishRequest()
    {
        OpensNative.CSAuthUtility_finishRequest(this.mRequest);
    }

    public unsafe void setAuthRequest(OpensNative.AuthRequest * request)
    {
        mRequest = request;
    }

    protected virtual void Dispose(bool disposing)
    {
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
