/*
 * Runs the bash script stubs/serve as an HTTP site on a free loopback port and gives the tests a
 * client for it. xUnit creates one instance for the StandInSite collection through
 * StandInSiteCollection. The constructor therefore starts the script once and waits until the
 * settings list page answers, and Dispose stops it after the last test. Get wraps each response in
 * a Page, which finds links and form values in the HTML with regular expressions. A Page posts its
 * form back through Send with the fields a browser would send.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Xunit;

namespace Ribbonisor.Tests
{
    /// <summary>stubs/serve, started on a free port for the HTTP tests and stopped after them.</summary>
    public sealed class StandInSite : IDisposable
    {
        /// <summary>
        /// Name prefix of the main place holder's controls; Value and Post take bare ids and add
        /// it, e.g. tbTitle becomes ctl00$PlaceHolderMain$tbTitle.
        /// </summary>
        public const string Prefix = "ctl00$PlaceHolderMain$";
        private readonly Process serve;
        /// <summary>
        /// Redirects are not followed, so tests can check 302 responses and their Location.
        /// </summary>
        private readonly HttpClient http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { Timeout = TimeSpan.FromMinutes(2) };

        public StandInSite()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test output directory to the folder holding Ribbonisor.sln, which
            // becomes the script's working directory; if no ancestor has it, the path becomes null
            // and Path.Combine throws.
            while (!File.Exists(Path.Combine(root, "Ribbonisor.sln")))
                root = Path.GetDirectoryName(root);

            // Port 0 lets the system pick a free port; the listener is stopped again so that the
            // script can bind to that number.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            BaseUrl = "http://127.0.0.1:" + port;

            // UseShellExecute must be false for output redirection.
            serve = Process.Start(new ProcessStartInfo("bash", "stubs/serve " + port) { WorkingDirectory = root, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            // Both streams are drained with empty handlers so that the script does not block on a
            // full pipe; its output is discarded.
            serve.OutputDataReceived += (s, e) => { };
            serve.ErrorDataReceived += (s, e) => { };
            serve.BeginOutputReadLine();
            serve.BeginErrorReadLine();

            // Polls the settings list every 500 ms for up to three minutes; the sleep runs as the
            // loop's step, after each failed try.
            for (DateTime end = DateTime.Now.AddMinutes(3); ; Thread.Sleep(500))
            {
                try
                {
                    // A refused connection surfaces as an AggregateException from Result and is
                    // retried, as is a non-200 status.
                    if (http.GetAsync(BaseUrl + "/Lists/Ribbonisor/AllItems.aspx").Result.StatusCode == HttpStatusCode.OK)
                        break;
                }
                catch (AggregateException) { }
                // Gives up once the script has exited or the deadline has passed.
                if (serve.HasExited || DateTime.Now > end)
                    throw new InvalidOperationException("stubs/serve did not start");
            }
        }

        public string BaseUrl { get; private set; }

        public HttpResponseMessage Send(HttpRequestMessage request)
        {
            // Blocks on Result, so every request is synchronous.
            return http.SendAsync(request).Result;
        }

        public Page Get(string url)
        {
            // url may be a path with a query, resolved against BaseUrl, or an absolute URL, which
            // Uri keeps as it is.
            HttpResponseMessage response = Send(new HttpRequestMessage(HttpMethod.Get, new Uri(new Uri(BaseUrl), url)));
            // A redirect fails here because it is not followed; pages must answer 200.
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // The final request URI is kept so that Post can resolve a relative form action
            // against it.
            return new Page(this, response.RequestMessage.RequestUri, response.Content.ReadAsStringAsync().Result);
        }

        public void Dispose()
        {
            // SIGTERM lets stubs/serve stop its two servers.
            Process.Start("kill", "-TERM " + serve.Id).WaitForExit();
            // Waits for kill itself, then up to 30 seconds for the script to exit.
            serve.WaitForExit(30000);
        }

        /// <summary>A page as a browser got it, able to post its form back.</summary>
        public sealed class Page
        {
            private readonly StandInSite site;

            public Page(StandInSite site, Uri url, string html)
            {
                this.site = site;
                Url = url;
                Html = html;
            }

            public Uri Url { get; private set; }
            public string Html { get; private set; }

            /// <summary>The href of the link with this text.</summary>
            public string Link(string text)
            {
                // The text is HTML-encoded before escaping because link text is encoded in the
                // markup, e.g. Mail & Co as Mail &amp; Co. The href is taken from the tag that
                // directly wraps the text, and the first match wins.
                Match link = Regex.Match(Html, "href=\"([^\"]*)\"[^>]*>" + Regex.Escape(HttpUtility.HtmlEncode(text)) + "</a>");
                Assert.True(link.Success, "no link " + text);
                // The href is decoded, turning &amp; between query parameters back into &.
                return HttpUtility.HtmlDecode(link.Groups[1].Value);
            }

            /// <summary>The value that the form would post for a control of the main place holder.</summary>
            public string Value(string id)
            {
                string value;
                // Null when the form would post nothing for the control, such as an unchecked box.
                return FormFields().TryGetValue(Prefix + id, out value) ? value : null;
            }

            /// <summary>
            /// Posts the form as a browser does when the button is clicked: hidden fields (view state
            /// and event validation), text, checked boxes and selected options, with the given values
            /// (by control id; null unchecks) set first.
            /// </summary>
            public HttpResponseMessage Post(string button, Dictionary<string, string> values = null)
            {
                Dictionary<string, string> fields = FormFields();
                foreach (KeyValuePair<string, string> value in values ?? new Dictionary<string, string>())
                {
                    // A null value removes the field, which is how a checkbox is unchecked.
                    if (value.Value == null)
                        fields.Remove(Prefix + value.Key);
                    else
                        fields[Prefix + value.Key] = value.Value;
                }
                // Submit inputs are left out of FormFields, so only the clicked button's name and
                // value are added, as a browser sends them.
                fields[Prefix + button] = Regex.Match(Html, "name=\"" + Regex.Escape(Prefix + button) + "\" value=\"([^\"]*)\"").Groups[1].Value;

                // The form's action is decoded and resolved against the page URL.
                string action = HttpUtility.HtmlDecode(Regex.Match(Html, "<form [^>]*action=\"([^\"]*)\"").Groups[1].Value);
                return site.Send(new HttpRequestMessage(HttpMethod.Post, new Uri(Url, action)) { Content = new FormUrlEncodedContent(fields) });
            }

            public Page PostForPage(string button, Dictionary<string, string> values = null)
            {
                HttpResponseMessage response = Post(button, values);
                // Only a 200 answer counts; the new Page keeps the posted page's URL.
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                return new Page(site, Url, response.Content.ReadAsStringAsync().Result);
            }

            private Dictionary<string, string> FormFields()
            {
                Dictionary<string, string> fields = new Dictionary<string, string>();
                foreach (Match input in Regex.Matches(Html, "<input ([^>]*)>"))
                {
                    string attributes = input.Groups[1].Value;
                    Func<string, string> attribute = name => HttpUtility.HtmlDecode(Regex.Match(attributes, "\\b" + name + "=\"([^\"]*)\"").Groups[1].Value);
                    string type = attribute("type");
                    // Disabled inputs, submit buttons and unchecked checkboxes are skipped; a
                    // missing attribute reads as empty.
                    if (attributes.Contains("disabled=") || type == "submit" || (type == "checkbox" && !attributes.Contains("checked=")))
                        continue;
                    // A checked box posts on, whatever its value attribute says.
                    fields[attribute("name")] = type == "checkbox" ? "on" : attribute("value");
                }
                // One line break right after the opening tag is dropped, as HTML parsing drops it
                // from textarea content.
                foreach (Match textarea in Regex.Matches(Html, "<textarea [^>]*name=\"([^\"]*)\"[^>]*>\r?\n?(.*?)</textarea>", RegexOptions.Singleline))
                    fields[textarea.Groups[1].Value] = HttpUtility.HtmlDecode(textarea.Groups[2].Value);
                foreach (Match select in Regex.Matches(Html, "<select name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
                {
                    // An option must start with an optional selected="selected" followed by value.
                    // The selected option wins, otherwise the first one, and a select without
                    // options posts nothing.
                    MatchCollection options = Regex.Matches(select.Groups[2].Value, "<option (selected=\"selected\" )?value=\"([^\"]*)\"");
                    Match chosen = options.Cast<Match>().FirstOrDefault(o => o.Groups[1].Success) ?? options.Cast<Match>().FirstOrDefault();
                    if (chosen != null)
                        fields[select.Groups[1].Value] = HttpUtility.HtmlDecode(chosen.Groups[2].Value);
                }
                return fields;
            }
        }
    }

    /// <summary>
    /// Ties the collection name to the fixture, so every class marked with the StandInSite
    /// collection shares one StandInSite and runs its tests in turn with the others.
    /// </summary>
    [CollectionDefinition("StandInSite")]
    public class StandInSiteCollection : ICollectionFixture<StandInSite>
    {
    }
}
