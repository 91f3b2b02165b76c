/// <summary>
/// Plain holder for a license's id, issued and updated stamps, and provider.
/// </summary>
public class OpensLicenseInfo
{
    public string id;
    public string issued;
    public string updated;
    public string provider;
}
