// Stand-in for the vendor's phish-alert API and update server, for local runs and tests.
// This part plays the update server: it offers the newest release of each installed
// package's channel when that release is newer than the installed one.

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VendorServer
{
    internal sealed class UpdateServer
    {
        public const string BasePath = "/v1/";

        private readonly Dictionary<string, string> releases = new Dictionary<string, string>(StringComparer.Ordinal);

        public UpdateServer(JObject data)
        {
            var channels = (JObject)data["releases"] ?? throw new InvalidDataException("releases is missing.");
            foreach (JProperty channel in channels.Properties())
            {
                string semver = (string)channel.Value;
                // A bad version in the data file should stop the start, not fail a test later.
                if (ParseSemver(semver) == null)
                {
                    throw new InvalidDataException("releases." + channel.Name + " is not a version: " + semver);
                }
                releases[channel.Name] = semver;
            }
        }

        public void Handle(HttpListenerContext context, string path, string body)
        {
            if (path.TrimEnd('/') != BasePath + "updates")
            {
                Reply.ApiError(context, 404, "No such endpoint.");
                return;
            }
            if (context.Request.HttpMethod != "POST")
            {
                context.Response.AddHeader("Allow", "POST");
                Reply.ApiError(context, 405, "Only POST is allowed.");
                return;
            }
            string token = ReadToken(context.Request.Headers["Authorization"]);
            if (string.IsNullOrEmpty(token))
            {
                Reply.ApiError(context, 401, token == null
                    ? "Missing Authorization header 'Token token=<token>'."
                    : "The token is empty.");
                return;
            }

            JArray available;
            try
            {
                available = Available(Program.ParseJson(body));
            }
            catch (JsonException e)
            {
                Reply.ApiError(context, 400, "The body is not valid JSON: " + e.Message);
                return;
            }
            catch (InvalidDataException e)
            {
                Reply.ApiError(context, 400, e.Message);
                return;
            }
            Reply.Json(context, 200, new JObject { ["available_packages"] = available });
        }

        private JArray Available(JToken query)
        {
            var available = new JArray();
            if (!(query is JObject request))
            {
                throw new InvalidDataException("The body must be a JSON object.");
            }
            JToken installed = request["installed_packages"];
            if (installed == null || installed.Type == JTokenType.Null)
            {
                return available;
            }
            if (!(installed is JArray packages))
            {
                throw new InvalidDataException("installed_packages must be an array.");
            }
            foreach (JToken item in packages)
            {
                string name = (item as JObject)?["name"]?.ToString();
                string channel = (item as JObject)?["channel"]?.ToString() ?? "release";
                Version current = ParseSemver((item as JObject)?["semver"]?.ToString());
                if (string.IsNullOrEmpty(name) || current == null)
                {
                    throw new InvalidDataException("Each installed package needs a name and a semver.");
                }
                // A channel the server does not publish has nothing to offer.
                if (releases.TryGetValue(channel, out string newest) && ParseSemver(newest) > current)
                {
                    available.Add(new JObject { ["name"] = name, ["semver"] = newest, ["channel"] = channel });
                }
            }
            return available;
        }

        // Reads "Token token=<token>" (the token may be quoted); null when the header is missing or of another kind.
        private static string ReadToken(string header)
        {
            header = header?.Trim();
            if (header == null || !header.StartsWith("Token ", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            foreach (string part in header.Substring(6).Split(','))
            {
                string option = part.Trim();
                if (option.StartsWith("token=", StringComparison.OrdinalIgnoreCase))
                {
                    return option.Substring(6).Trim().Trim('"');
                }
            }
            return null;
        }

        // Compares as System.Version, ignoring any pre-release or build suffix; missing parts count
        // as 0, because System.Version would otherwise sort "2.2" below "2.2.0".
        private static Version ParseSemver(string text)
        {
            if (text == null)
            {
                return null;
            }
            int suffix = text.IndexOfAny(new[] { '-', '+' });
            if (!Version.TryParse(suffix < 0 ? text : text.Substring(0, suffix), out Version version))
            {
                return null;
            }
            return new Version(version.Major, version.Minor, Math.Max(version.Build, 0), Math.Max(version.Revision, 0));
        }
    }
}
