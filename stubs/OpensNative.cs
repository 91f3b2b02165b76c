// Stand-in for the native DRM engine, which can't be had here: it opens EPUB zips, unpacked EPUB
// folders and PDFs as they are, checks a protected book's licence and its dates, asks the
// activation server over HTTP, and decrypts nothing.
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using Newtonsoft.Json.Linq;

public static unsafe class OpensNative
{
    public struct OPSActUser { public uint mLastError; }
    public struct AuthRequest { public int mType; public byte mFinished; }
    public struct OPSEPub { public uint mLastError; public byte mFlags; public IntPtr mState; }
    public struct OPSFolder { public uint mLastError; public byte mFlags; public IntPtr mState; }
    public struct OPSPdf { public uint mLastError; public byte mFlags; public IntPtr mState; }
    public struct OPSLicenseDoc { public uint mLastError; public byte mFlags; }
    public struct OPSResource { public uint mLastErrno; public byte mFlags; public byte mEof; public IntPtr mState; }
    public struct OPSPDFResource { public uint mLastErrno; public byte mFlags; public byte mEof; public IntPtr mState; }

    private class Book
    {
        public string path;
        public bool drm;
        public bool licensed;
    }

    private static T* alloc<T>() where T : unmanaged
    {
        T* p = (T*)Marshal.AllocHGlobal(sizeof(T));
        *p = default(T);
        return p;
    }

    public static void delete(void* p)
    {
        Marshal.FreeHGlobal((IntPtr)p);
    }

    private static object state(IntPtr handle)
    {
        return handle == IntPtr.Zero ? null : GCHandle.FromIntPtr(handle).Target;
    }

    private static void free(ref IntPtr handle)
    {
        if (handle != IntPtr.Zero)
            GCHandle.FromIntPtr(handle).Free();
        handle = IntPtr.Zero;
    }

    public static OPSActUser* OPSActUser_create()
    {
        return alloc<OPSActUser>();
    }

    public static void OPSActUser_free(OPSActUser* user)
    {
    }

    public static uint OPSActUser_activate(OPSActUser* user, string userId, string password, string url, int port)
    {
        OpensResult result = OpensResult.success;
        try
        {
            using (WebClient client = new WebClient())
                client.DownloadString("http://" + url + ":" + port + "/activation/" + Uri.EscapeDataString(userId));
        }
        catch (WebException e)
        {
            result = e.Response != null ? OpensResult.activationRefused : OpensResult.networkError;
        }
        return user->mLastError = (uint)result;
    }

    public static void CSAuthUtility_finishRequest(AuthRequest* request)
    {
        request->mFinished = 1;
    }

    public static OPSEPub* OPSEPub_open(string path, string license, bool pdf)
    {
        OPSEPub* book = alloc<OPSEPub>();
        Book b = new Book { path = path, licensed = !string.IsNullOrEmpty(license) };
        book->mLastError = (uint)open(b, license, pdf);
        if (book->mLastError == 0)
        {
            book->mFlags = 1;
            book->mState = GCHandle.ToIntPtr(GCHandle.Alloc(b));
        }
        return book;
    }

    private static OpensResult open(Book b, string license, bool pdf)
    {
        if (!File.Exists(b.path) && !Directory.Exists(b.path))
            return OpensResult.notFound;
        if (pdf)
            b.drm = File.ReadAllText(b.path, Encoding.ASCII).Contains("/Encrypt");
        else if (Directory.Exists(b.path))
            b.drm = File.Exists(Path.Combine(b.path, "META-INF/encryption.xml"));
        else
            using (ZipArchive zip = ZipFile.OpenRead(b.path))
                b.drm = zip.GetEntry("META-INF/encryption.xml") != null;
        if (!b.licensed)
            return b.drm ? OpensResult.noLicense : OpensResult.success;
        JObject doc = JObject.Parse(license);
        if ((DateTimeOffset?)doc.SelectToken("rights.start") > DateTimeOffset.Now)
            return OpensResult.licenseNotStarted;
        if ((DateTimeOffset?)doc.SelectToken("rights.end") < DateTimeOffset.Now)
            return OpensResult.licenseExpired;
        return OpensResult.success;
    }

    private static Book book(OPSEPub* book)
    {
        return book == null ? null : (Book)state(book->mState);
    }

    public static uint OPSEPub_close(OPSEPub* book)
    {
        if (book == null)
            return (uint)OpensResult.notFound;
        free(ref book->mState);
        book->mFlags = 0;
        return 0;
    }

    public static void OPSEPub_destroy(OPSEPub* book)
    {
        OPSEPub_close(book);
    }

    public static uint OPSFolder_close(OPSFolder* folder)
    {
        return OPSEPub_close((OPSEPub*)folder);
    }

    public static bool OPSEPub_isOpensDRM(OPSEPub* book)
    {
        Book b = OpensNative.book(book);
        return b != null && b.drm;
    }

    public static bool OPSPdf_isEncrypted(OPSPdf* pdf)
    {
        return OPSEPub_isOpensDRM((OPSEPub*)pdf);
    }

    public static OPSLicenseDoc* OPSEPub_getLicenseDoc(OPSEPub* book)
    {
        OPSLicenseDoc* doc = alloc<OPSLicenseDoc>();
        Book b = OpensNative.book(book);
        doc->mFlags = (byte)(b != null && b.licensed ? 1 : 0);
        doc->mLastError = (uint)(doc->mFlags == 1 ? OpensResult.success : OpensResult.noLicense);
        return doc;
    }

    public static void OPSLicenseDoc_close(OPSLicenseDoc* doc)
    {
        doc->mFlags = 0;
    }

    /// <summary>
    /// An entry of the zip or a file under the folder; a null path is the whole PDF.
    /// </summary>
    public static OPSResource* OPSEPub_getResource(OPSEPub* book, string path)
    {
        OPSResource* resource = alloc<OPSResource>();
        Book b = OpensNative.book(book);
        byte[] data = b == null ? null : read(b.path, path);
        resource->mLastErrno = (uint)(data == null ? OpensResult.notFound : OpensResult.success);
        if (data != null)
        {
            resource->mFlags = 1;
            resource->mState = GCHandle.ToIntPtr(GCHandle.Alloc(new MemoryStream(data, false)));
        }
        return resource;
    }

    private static byte[] read(string book, string path)
    {
        if (path == null)
            return File.ReadAllBytes(book);
        if (Directory.Exists(book))
            return File.Exists(Path.Combine(book, path)) ? File.ReadAllBytes(Path.Combine(book, path)) : null;
        using (ZipArchive zip = ZipFile.OpenRead(book))
        {
            ZipArchiveEntry entry = zip.GetEntry(path);
            if (entry == null)
                return null;
            MemoryStream data = new MemoryStream();
            using (Stream stream = entry.Open())
                stream.CopyTo(data);
            return data.ToArray();
        }
    }

    private static MemoryStream stream(OPSResource* resource)
    {
        return resource == null ? null : (MemoryStream)state(resource->mState);
    }

    public static int OPSResource_read(OPSResource* resource, byte[] buffer)
    {
        MemoryStream s = stream(resource);
        if (s == null)
            return 0;
        int count = s.Read(buffer, 0, buffer.Length);
        resource->mEof = (byte)(s.Position == s.Length ? 1 : 0);
        return count;
    }

    public static long OPSResource_seek(OPSResource* resource, int offset, int whence)
    {
        MemoryStream s = stream(resource);
        return s == null ? -1 : s.Seek(offset, (SeekOrigin)whence);
    }

    public static uint OPSResource_getSize(OPSResource* resource)
    {
        MemoryStream s = stream(resource);
        return s == null ? 0 : (uint)s.Length;
    }

    public static uint OPSResource_close(OPSResource* resource)
    {
        if (resource == null)
            return (uint)OpensResult.notFound;
        free(ref resource->mState);
        resource->mFlags = 0;
        return 0;
    }

    public static void OPSResource_destroy(OPSResource* resource)
    {
        OPSResource_close(resource);
    }
}
