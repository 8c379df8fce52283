namespace GoogleMobileAds.Api
{
    /// <summary>
    ///   Gender that can be used in custom targeting when making an ad request.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Unknown is first, so default(Gender) is Unknown.
        /// </summary>
        Unknown,
        Male,
        Female
    }
}
