/*
 * Starts the site as a separate process for HTTP tests and gives them browsers to talk to it. Host
 * picks a free loopback port and runs the repository's example/start script under bash, passing a
 * fresh temporary site folder through the environment. It waits for a line starting "Serving"
 * before returning. Dispose stops the process with SIGTERM and deletes the folder. Browser keeps
 * its own cookie jar, follows redirects itself so that it sees every Set-Cookie, and posts Web
 * Forms back by scraping the field values out of the previous page. That means a Submit always
 * needs the page text from an earlier Get or Submit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace GalmeZa.Tests.Http
{
    /// <summary>
    /// The site started the README's way (example/start PORT) on a free 127.0.0.1 port, in a new
    /// site folder; stopped (SIGTERM) on Dispose.
    /// </summary>
    public sealed class Host : IDisposable
    {
        private readonly Process process;

        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so each Host gets its own folder
        /// under the temp path.
        /// </summary>
        public readonly string Site = Path.Combine(Path.GetTempPath(), "galmeza-site-" + Guid.NewGuid().ToString("N"));
        public readonly string Url;

        /// <summary>
        /// Found once per test run, by walking up from the test binaries.
        /// </summary>
        public static readonly string Repository = FindRepository();

        private static string FindRepository()
        {
            // BaseDirectory ends with '/', and GetDirectoryName of "/a/b/" is just "/a/b".
            // Trimming first makes each step really go up, from "/a/b/" to "/a".
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "example", "start"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }

        /// <summary>Starts the host; prepare (given the site folder) runs first.</summary>
        public Host(Action<string> prepare = null)
        {
            // App_Data exists before prepare runs, so prepare can put files into it before the
            // server starts.
            Directory.CreateDirectory(Path.Combine(Site, "App_Data"));
            if (prepare != null) prepare(Site);
            // Port 0 makes the system choose a free port. The listener is stopped at once so the
            // site can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port + "/";

            // The script path is quoted so that spaces in it survive. The port is its only
            // argument.
            var start = new ProcessStartInfo("bash", "\"" + Path.Combine(Repository, "example", "start") + "\" " + port)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.EnvironmentVariables["GALMEZA_SITE"] = Site;
            process = Process.Start(start);
            var output = new StringBuilder();
            var serving = new ManualResetEventSlim();
            // Both streams are gathered into one buffer under a lock, because the handlers run on
            // other threads. e.Data is null when a stream ends, hence the check before StartsWith.
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); if (e.Data != null && e.Data.StartsWith("Serving")) serving.Set(); };
            process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            // Reading starts only after the handlers are attached. Reading the redirected streams
            // keeps the script from blocking on a full pipe.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // If no "Serving" line comes within 3 minutes, the process is stopped and the folder
            // deleted, and the exception carries everything the script printed.
            if (!serving.Wait(TimeSpan.FromMinutes(3)))
            {
                Dispose();
                throw new InvalidOperationException("The host did not start:\n" + output);
            }
        }

        public void Dispose()
        {
            // SIGTERM is sent through the kill command only while the process still runs. The
            // method then waits up to 20 seconds before deleting the site folder.
            if (!process.HasExited)
            {
                Process.Start("kill", "-TERM " + process.Id).WaitForExit();
                process.WaitForExit(20000);
            }
            Directory.Delete(Site, true);
        }

        /// <summary>A browser signed in as the user, or anonymous for null.</summary>
        public Browser As(string user)
        {
            // Each call makes a new Browser with its own cookies, so an admin and a visitor in one
            // test stay separate.
            var browser = new Browser(Url);
            if (user != null)
            {
                // The login page is fetched first so its hidden Web Forms fields go back with the
                // post. The password is the user name.
                var login = browser.Get("Login.aspx");
                browser.Submit("Login.aspx", login, new Dictionary<string, string> { { "txtUser", user }, { "txtPassword", user }, { "btnLogin", "Login" } });
            }
            return browser;
        }

        /// <summary>Saves the settings form as the administrator, with fields changed by their short names.</summary>
        public string SaveSettings(Dictionary<string, string> changes = null)
        {
            var admin = As("admin");
            var url = "Default.aspx?tabid=1&ctl=Edit&mid=1";
            // A change keyed "K" becomes "module1$AdminSettings$K". With no changes, the form is
            // posted as rendered.
            var fields = (changes ?? new Dictionary<string, string>()).ToDictionary(c => "module1$AdminSettings$" + c.Key, c => c.Value);
            // Set after the changes, so it always names the save link.
            fields["__EVENTTARGET"] = "module1$AdminSettings$lnkSave";
            return admin.Submit(url, admin.Get(url), fields);
        }
    }

    /// <summary>
    /// A client that keeps cookies itself (so a value like "0,2" goes as it is), follows
    /// redirects and posts Web Forms.
    /// </summary>
    public sealed class Browser
    {
        /// <summary>
        /// UseCookies false leaves cookies to the Cookies dictionary, so values go out unaltered.
        /// AllowAutoRedirect false lets Send follow redirects itself and read Set-Cookie from each
        /// hop.
        /// </summary>
        private readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false, AllowAutoRedirect = false });
        private readonly string baseUrl;

        public readonly Dictionary<string, string> Cookies = new Dictionary<string, string>();
        /// <summary>
        /// The final response after all redirects. Tests read its status code and its request URI.
        /// </summary>
        public HttpResponseMessage Last;

        public Browser(string baseUrl)
        {
            this.baseUrl = baseUrl;
        }

        public string Get(string path)
        {
            return Send(HttpMethod.Get, path, null);
        }

        public string Post(string path, HttpContent content)
        {
            return Send(HttpMethod.Post, path, content);
        }

        /// <summary>Calls a Service.asmx method with a JSON body; the answer as text.</summary>
        public string Call(string method, string json)
        {
            return Post("DesktopModules/GalmeZa/Service.asmx/" + method, new StringContent(json, Encoding.UTF8, "application/json"));
        }

        /// <summary>Posts the page's form back with its fields, changed as given.</summary>
        public string Submit(string path, string page, Dictionary<string, string> changes)
        {
            var fields = FormFields(page);
            foreach (var change in changes)
            {
                // A null value removes the field from the post instead of sending it empty.
                if (change.Value == null) fields.Remove(change.Key);
                else fields[change.Key] = change.Value;
            }
            return Post(path, new FormUrlEncodedContent(fields));
        }

        private string Send(HttpMethod method, string path, HttpContent content)
        {
            var url = new Uri(new Uri(baseUrl), path);
            while (true)
            {
                // A new request message is built on every hop. Every kept cookie is sent, whatever
                // its path or domain.
                var request = new HttpRequestMessage(method, url) { Content = content };
                if (Cookies.Count > 0)
                    request.Headers.Add("Cookie", string.Join("; ", Cookies.Select(c => c.Key + "=" + c.Value)));
                Last = client.SendAsync(request).Result;
                IEnumerable<string> setCookies;
                // One header value may hold several cookies joined by commas. The split happens
                // only at a comma followed by "name=", so "a=1; path=/, b=2" gives two cookies,
                // while the comma in "expires=Thu, 01 Jan 1970 ..." stays inside its cookie.
                if (Last.Headers.TryGetValues("Set-Cookie", out setCookies))
                    foreach (var setCookie in setCookies.SelectMany(v => Regex.Split(v, @",(?=\s*[^;,=\s]+=)")))
                        Keep(setCookie);
                // Any status outside 3xx ends the loop and returns the body, errors such as 500
                // included.
                if ((int)Last.StatusCode / 100 != 3) return Last.Content.ReadAsStringAsync().Result;
                // A relative Location resolves against the current URL. The redirect is then
                // fetched with GET and no body, as a browser does after a form post.
                url = new Uri(url, Last.Headers.Location);
                method = HttpMethod.Get;
                content = null;
            }
        }

        private void Keep(string setCookie)
        {
            var parts = setCookie.Split(';');
            // The split happens at the first '=' only, so a value that contains '=' stays whole,
            // and a cookie without '=' is kept with an empty value.
            var pair = parts[0].Split(new[] { '=' }, 2);
            var expires = parts.Select(p => p.Trim()).FirstOrDefault(p => p.StartsWith("expires=", StringComparison.OrdinalIgnoreCase));
            DateTime when;
            // An expiry date in the past removes the cookie, which is how servers delete one. An
            // unparsable or future date keeps it.
            if (expires != null && DateTime.TryParse(expires.Substring(8), out when) && when < DateTime.Now)
                Cookies.Remove(pair[0].Trim());
            else
                Cookies[pair[0].Trim()] = pair.Length > 1 ? pair[1] : "";
        }

        /// <summary>The values a browser would post: inputs, checked boxes, text areas, selected options.</summary>
        public static Dictionary<string, string> FormFields(string page)
        {
            var fields = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(page, "<input[^>]*>"))
            {
                var name = Attribute(input.Value, "name");
                var type = Attribute(input.Value, "type") ?? "text";
                // Inputs without a name, submit and file inputs, and boxes without "checked" are
                // left out. A checked box always posts "on", whatever its value attribute.
                if (name == null || type == "submit" || type == "file" || (type == "checkbox" && !input.Value.Contains("checked"))) continue;
                fields[name] = type == "checkbox" ? "on" : WebUtility.HtmlDecode(Attribute(input.Value, "value") ?? "");
            }
            // The first line break after the opening tag is dropped and the text HTML-decoded, so
            // an edit area posts back the text it shows.
            foreach (Match area in Regex.Matches(page, "<textarea[^>]*name=\"([^\"]+)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
                fields[area.Groups[1].Value] = WebUtility.HtmlDecode(area.Groups[2].Value.TrimStart('\r', '\n'));
            foreach (Match select in Regex.Matches(page, "<select[^>]*name=\"([^\"]+)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                var options = Regex.Matches(select.Groups[2].Value, "<option[^>]*>").Cast<Match>().Select(m => m.Value).ToList();
                // The option marked "selected" wins, else the first option. A select with no
                // options posts nothing.
                var chosen = options.FirstOrDefault(o => o.Contains("selected")) ?? options.FirstOrDefault();
                if (chosen != null) fields[select.Groups[1].Value] = WebUtility.HtmlDecode(Attribute(chosen, "value"));
            }
            return fields;
        }

        private static string Attribute(string tag, string name)
        {
            // The leading whitespace keeps "name" from matching inside "data-name". Only
            // double-quoted values are found, and a missing attribute gives null.
            var match = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
            return match.Success ? match.Groups[1].Value : null;
        }
    }
}
