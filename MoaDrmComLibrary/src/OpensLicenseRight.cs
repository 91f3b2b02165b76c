/// <summary>
/// Plain holder for print and copy values and start and end strings.
/// </summary>
public class OpensLicenseRight
{
    public int print_value;
    public int copy_value;
    public string start;
    public string end;
}
