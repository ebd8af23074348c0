using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Enum for specifying a publisher-supplied user’s gender.
    /// </summary>
    public enum Gender
    {
        Unknown,
        Male,
        Female
    }
}
