/*
 * A string-keyed settings dictionary whose constructor stores the given vendor under "adVendor".
 */
using UnityEngine;
using System.Collections.Generic;

public class MoPubMediationSetting : Dictionary<string, object>
{
    public MoPubMediationSetting(string adVendor) : base()
    {
        this.Add("adVendor", adVendor);
    }
}
