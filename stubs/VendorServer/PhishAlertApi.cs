// Stand-in for the vendor's phish-alert API and update server, for local runs and tests.
// This part plays the phish-alert API: the licence check, the organisation's settings,
// the report calls and the button icons.

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace VendorServer
{
    internal sealed class PhishAlertApi
    {
        public const string BasePath = "/api/v1/phishalert/";
        public const string IconPath = "/icons/";

        private readonly JObject pabInitialize;
        private readonly JObject forwardInfo;
        private readonly HashSet<string> crids;
        private readonly HashSet<string> tnids;
        private readonly Dictionary<string, byte[]> icons;
        private readonly Dictionary<string, Action<HttpListenerContext, Dictionary<string, string>>> calls;

        public PhishAlertApi(JObject data)
        {
            pabInitialize = (JObject)data["pab_initialize"] ?? throw new InvalidDataException("pab_initialize is missing.");
            forwardInfo = (JObject)data["forward_info"] ?? throw new InvalidDataException("forward_info is missing.");
            crids = new HashSet<string>(data["campaigns"]?["crid"]?.Values<string>() ?? Enumerable.Empty<string>());
            tnids = new HashSet<string>(data["campaigns"]?["tnid"]?.Values<string>() ?? Enumerable.Empty<string>());
            icons = new Dictionary<string, byte[]> { ["icon16.png"] = BlankPng(16), ["icon32.png"] = BlankPng(32) };

            calls = new Dictionary<string, Action<HttpListenerContext, Dictionary<string, string>>>
            {
                // No key is ever valid here: the stand-in exists to test the refused-licence path.
                ["addin_installed"] = (context, form) => Reply.Errors(context, 401, "The license key is not valid."),
                ["addin_uninstalled"] = (context, form) => Reply.Json(context, 200, new JObject()),
                ["outlook_exe/pab_initialize"] = PabInitialize,
                ["outlook_exe/report_simulated"] = (context, form) => KnownId(context, form, "crid", crids),
                ["outlook_exe/report_non_phishing"] = (context, form) => KnownId(context, form, "tnid", tnids),
                ["outlook_exe/report_non_simulated"] = (context, form) => Reply.Json(context, 200, forwardInfo),
            };
        }

        public void Handle(HttpListenerContext context, string call, string body)
        {
            if (!calls.TryGetValue(call.TrimEnd('/'), out var handler))
            {
                Reply.Errors(context, 404, "Unknown API call.");
                return;
            }
            if (context.Request.HttpMethod != "POST")
            {
                context.Response.AddHeader("Allow", "POST");
                Reply.Errors(context, 405, "Method not allowed.");
                return;
            }
            Dictionary<string, string> form = ParseForm(body);
            if (!form.TryGetValue("auth_token", out string token) || token.Length == 0)
            {
                Reply.Errors(context, 401, "No auth_token.");
                return;
            }
            handler(context, form);
        }

        public void ServeIcon(HttpListenerContext context, string name)
        {
            if (!icons.TryGetValue(name, out byte[] png))
            {
                Reply.Errors(context, 404, "Not found.");
                return;
            }
            if (context.Request.HttpMethod != "GET")
            {
                context.Response.AddHeader("Allow", "GET");
                Reply.Errors(context, 405, "Method not allowed.");
                return;
            }
            Reply.Send(context, 200, "image/png", png);
        }

        private void PabInitialize(HttpListenerContext context, Dictionary<string, string> form)
        {
            // The icons point back at this server, at the address the client used to reach it.
            Uri url = context.Request.Url;
            string root = url.Scheme + "://" + url.Host + ":" + url.Port + IconPath;
            var settings = (JObject)pabInitialize.DeepClone();
            settings["icon16"] = root + "icon16.png";
            settings["icon32"] = root + "icon32.png";
            Reply.Json(context, 200, settings);
        }

        private static void KnownId(HttpListenerContext context, Dictionary<string, string> form, string field, HashSet<string> known)
        {
            if (form.TryGetValue(field, out string id) && known.Contains(id))
            {
                Reply.Json(context, 200, new JObject());
            }
            else
            {
                Reply.Errors(context, 404, "Unknown " + field + ".");
            }
        }

        private static Dictionary<string, string> ParseForm(string body)
        {
            var form = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (string pair in body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = pair.IndexOf('=');
                string name = WebUtility.UrlDecode(equals < 0 ? pair : pair.Substring(0, equals));
                string value = equals < 0 ? "" : WebUtility.UrlDecode(pair.Substring(equals + 1));
                // The first occurrence wins, as a repeated field is a client mistake, not a list.
                if (!form.ContainsKey(name))
                {
                    form[name] = value;
                }
            }
            return form;
        }

        private static byte[] BlankPng(int size)
        {
            using (var bitmap = new Bitmap(size, size, PixelFormat.Format32bppArgb))
            using (var stream = new MemoryStream())
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.Transparent);
                }
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}
