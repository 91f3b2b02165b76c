/// <summary>
/// Plain holder for a license user's id and email.
/// </summary>
public class OpensLicenseUser
{
    public string id;
    public string email;
}
