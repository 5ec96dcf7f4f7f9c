namespace Phx.Framework
{
    /// <summary>
    /// Stand-in for the feature unlocking: features are unlocked by feature codes that the user
    /// requests and types in (RequestFeatureDialog), checked by a service that is not here. This
    /// stand-in unlocks nothing: no feature is enabled and no code enables one.
    /// </summary>
    public static class Features
    {
        /// <summary>
        /// Whether the feature is unlocked; here never.
        /// </summary>
        public static bool IsFeatureEnabled(FeatureKind feature)
        {
            return false;
        }

        /// <summary>
        /// Takes a feature code ("xxxxx-xxxxx-xxxxx-xxxxx-xxxxx"); here no code is accepted, so no
        /// feature is enabled by it.
        /// </summary>
        public static void EnableFeature(string featureCode)
        {
        }
    }
}
