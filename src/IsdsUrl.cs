/*
 * Recognises and normalises URLs of the two ISDS domains. Rewrite maps the alternate domain onto
 * the main one and gives a bare login page a return address. IsAtsRequest and IsFormPostPath mark
 * URLs that are left as they are. CanRewriteBrowse adds the GET and absolute-URL conditions used
 * by the navigation handler.
 */
using System;

namespace CefSharp
{
    internal static class IsdsUrl
    {
        /// <summary>
        /// Rozpozná adresy ISDS na datovka.gov.cz i mojedatovaschranka.cz.
        /// </summary>
        public static bool IsIsds(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }

            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                // An absolute URL is judged by its exact host, so subdomains other than www do not
                // match.
                return IsIsdsHost(uri.Host);
            }

            // Text that is not an absolute URL falls back to a substring search for either domain.
            return url.IndexOf("datovka.gov.cz", StringComparison.OrdinalIgnoreCase) >= 0
                || url.IndexOf("mojedatovaschranka.cz", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public static bool IsIsdsHost(string host)
        {
            if (string.IsNullOrEmpty(host))
            {
                return false;
            }

            return host.Equals("datovka.gov.cz", StringComparison.OrdinalIgnoreCase)
                || host.Equals("www.datovka.gov.cz", StringComparison.OrdinalIgnoreCase)
                || host.Equals("mojedatovaschranka.cz", StringComparison.OrdinalIgnoreCase)
                || host.Equals("www.mojedatovaschranka.cz", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Převede mojedatovaschranka.cz na datovka.gov.cz a přihlašovací stránce bez parametrů
        /// doplní cílovou adresu portálu.
        /// </summary>
        public static string Rewrite(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return url;
            }

            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return url;
            }

            // ATS and form URLs return before any host mapping, so their domain is never switched.
            if (IsAtsRequest(uri.Query) || IsFormPostPath(uri.AbsolutePath))
            {
                return url;
            }

            string host = uri.Host;
            if (host.Equals("mojedatovaschranka.cz", StringComparison.OrdinalIgnoreCase)
                || host.Equals("www.mojedatovaschranka.cz", StringComparison.OrdinalIgnoreCase))
            {
                // The www prefix is preserved: www on the alternate domain becomes www on the main
                // one, while UriBuilder keeps the path and query.
                string replacement = host.StartsWith("www.", StringComparison.OrdinalIgnoreCase)
                    ? "www.datovka.gov.cz"
                    : "datovka.gov.cz";
                UriBuilder builder = new UriBuilder(uri);
                builder.Host = replacement;
                uri = builder.Uri;
                // url changes only here and below, so a URL needing no change comes back as the
                // original string. Callers depend on this when they compare with ordinal equality.
                url = uri.ToString();
            }

            // The check runs on the possibly mapped host. A login path with any query stays as is,
            // and one with no query gets uri= plus the escaped portal address.
            if (IsIsdsHost(uri.Host)
                && uri.AbsolutePath.IndexOf("/as/login", StringComparison.OrdinalIgnoreCase) >= 0
                && string.IsNullOrEmpty(uri.Query))
            {
                UriBuilder builder = new UriBuilder(uri);
                // EscapeDataString encodes the colon and slashes, so the target travels as a
                // single query value.
                builder.Query = "uri=" + Uri.EscapeDataString("https://www.datovka.gov.cz/portal/ISDS/");
                url = builder.Uri.ToString();
            }

            return url;
        }

        /// <summary>
        /// Adresa s atsId nebo appToken se nepřepisuje.
        /// </summary>
        public static bool IsAtsRequest(string query)
        {
            if (string.IsNullOrEmpty(query))
            {
                return false;
            }

            // This is a substring search over the whole query, ignoring case, so a parameter whose
            // name merely ends in atsId also matches.
            return query.IndexOf("atsId=", StringComparison.OrdinalIgnoreCase) >= 0
                || query.IndexOf("appToken=", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Formulářové požadavky přihlášení, odhlášení a registrace se nepřepisují.
        /// </summary>
        public static bool IsFormPostPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            // A match anywhere in the path counts, so /as/processLogin.do returns true.
            return path.IndexOf("processLogin", StringComparison.OrdinalIgnoreCase) >= 0
                || path.IndexOf("processLogout", StringComparison.OrdinalIgnoreCase) >= 0
                || path.IndexOf("registerAts", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public static bool CanRewriteBrowse(string method, string url)
        {
            // Only GET qualifies. A null or empty method also returns false.
            if (string.IsNullOrEmpty(method) || !method.Equals("GET", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return false;
            }

            if (IsAtsRequest(uri.Query) || IsFormPostPath(uri.AbsolutePath))
            {
                return false;
            }

            return true;
        }
    }
}
