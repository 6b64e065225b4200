using System;
using AppService.Component;

namespace UltData.Helper
{
    /// <summary>
    /// Questions about the site (sales channel) this build is configured for, read from
    /// AppConfig.Site.
    /// </summary>
    public static class SiteConfigHelper
    {
        private static string Site => Components.AppConfig.Site ?? "";

        private static bool IsSite(string site) => string.Equals(Site, site, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// "tscn" and "nxzsw" are the Chinese sites.
        /// </summary>
        public static bool IsCnSite() => IsSite("tscn") || IsSite("nxzsw");

        public static bool IsGaltaNixSite() => Site.IndexOf("GaltaNix", StringComparison.OrdinalIgnoreCase) >= 0;

        /// <summary>
        /// The sites on which this program is sold as the telrirel sub-product.
        /// </summary>
        public static bool Is4DDiGSubTS() => IsSite("telriRelSubTS");

        public static bool Is4DDiGSubGaltaNix() => IsSite("telriRelSubGaltaNix");

        public static bool Is4DDiGSubProduct() => Is4DDiGSubTS() || Is4DDiGSubGaltaNix();
    }
}
