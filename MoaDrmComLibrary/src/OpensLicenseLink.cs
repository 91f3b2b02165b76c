/*
 * Plain records for license links: each item holds a target, title, type, templated flag, length
 * and hash, and items are collected in a string-keyed dictionary.
 */
using System.Collections.Generic;

public class OpensLicenseLinkItem
{
    public string href;
    public string title;
    public string type;
    public bool templated;
    public int length;
    public string hash;
}

public class OpensLicenseLink
{
    public readonly Dictionary<string, OpensLicenseLinkItem> links = new Dictionary<string, OpensLicenseLinkItem>();
}
