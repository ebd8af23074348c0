using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Enum for specifying native ad types.
    /// </summary>
    public enum NativeAdType
    {
        CustomTemplate
    }
}
