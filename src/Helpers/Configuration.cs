/*
 * Holds the app's fixed token values and web page addresses, reads the API base address and the
 * bearer token from persistent settings through CrossSettings, and defines the exceptions that
 * server calls raise. The bearer token marks the session: an empty value means no one is logged
 * in, and Utilities uses that to pick the start page.
 */
using System;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace DALSATRA.Helpers
{
    public static class Configuration
    {
        public const string Token = "YOUR_APP_TOKEN";
        public const string TokenSecretKey = "YOUR_TOKEN_SECRET_KEY";
        /// <summary>
        /// Read from settings on every access, so a value stored under APIBaseAddress takes
        /// precedence over the built-in address.
        /// </summary>
        public static string APIBaseAddress => AppSettings.GetValueOrDefault("APIBaseAddress", "https://api.homeservice.example/");

        // App settings
        public const string GoCleanUrl = "https://www.homeservice.example/goclean.html";
        public const string EnCleanUrl = "https://www.homeservice.example/services-balcony.html";
        public const string SoCleanUrl = "https://www.homeservice.example/soclean.html";
        public const string DALSATRALegalUrl = "https://www.homeservice.example/legal.html";
        public const string GESFAQUrl = "https://www.homeservice.example/faq.html";

        private static ISettings AppSettings => CrossSettings.Current;

        private const string BearerToken = "bearer_token";
        private static readonly string BearerDefault = string.Empty;

        public static string Bearer
        {
            // Returns the empty string when no token has been stored, which callers treat as
            // logged out.
            get => AppSettings.GetValueOrDefault(BearerToken, BearerDefault);
            set => AppSettings.AddOrUpdateValue(BearerToken, value);
        }
    }

    public class PostActionBadRequestException : Exception
    {
        public PostActionBadRequestException(string message) : base(message)
        {

        }
    }

    public class UnauthorizedAppException : Exception
    {
        public UnauthorizedAppException()
        {
        }

        /// <summary>
        /// Fixed text; the base Exception is built without a message, so this override is the only
        /// source of the alert text.
        /// </summary>
        public override string Message => "This app version is not authorized. Please update to the latest version.";
    }

    public class ServerHandshakeFailedException : Exception
    {
        public ServerHandshakeFailedException()
        {
        }

        public override string Message => "Unable to connect to DALSATRA temporarily. Please try again later.";
    }

    public class UnauthorizedLoginException : Exception
    {

        public bool IsUnauthorized { get; set; }

        public UnauthorizedLoginException()
        {
        }

        public override string Message
        {
            get
            {
                // Reading Message is what sets this flag, so code must read Message before
                // checking IsUnauthorized; CallServer does so when it shows its alert.
                IsUnauthorized = true;

                return "Your session has expired. Please log in to continue.";
            }
        }
    }
}
