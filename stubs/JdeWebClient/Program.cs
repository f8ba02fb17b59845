// Stand-in for the JD Edwards EnterpriseOne web client, which can't be had here.
// It serves only the pages and elements that JdeExporter's exporters look up: a sign-in page,
// a menu that opens a data browser view, and the view's grid with its CSV export.
// Each view is a CSV file named after the view in the folder given on the command line.
// Usage: JdeWebClient URL USER PASSWORD FOLDER
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

namespace JdeWebClient
{
    public class Program
    {
        public static void Main(string[] args)
        {
            Uri Url = new Uri(args[0]);
            // Every successful sign-in in this stub gets this same id, made once at start, and it
            // never expires; a JD Edwards server gives each sign-in its own session, which times
            // out.
            string Session = Guid.NewGuid().ToString();
            HttpListener Listener = new HttpListener();
            Listener.Prefixes.Add(Url.GetLeftPart(UriPartial.Authority) + "/");
            Listener.Start();
            Console.WriteLine("JD Edwards stand-in listening at {0}", Url);
            while (true)
            {
                HttpListenerContext Context = Listener.GetContext();
                HttpListenerRequest Request = Context.Request;
                HttpListenerResponse Response = Context.Response;
                bool SignedIn = Request.Cookies["JSESSIONID"]?.Value == Session;
                string View = Request.QueryString["view"] ?? "";
                string ViewFile = Path.Combine(args[3], View + ".csv");
                string Page;
                if (Request.Url.AbsolutePath == Url.AbsolutePath && Request.HttpMethod == "POST")
                {
                    NameValueCollection Form = HttpUtility.ParseQueryString(new StreamReader(Request.InputStream).ReadToEnd());
                    SignedIn = Form["User"] == args[1] && Form["Password"] == args[2];
                    if (SignedIn)
                    {
                        Response.AppendCookie(new Cookie("JSESSIONID", Session, "/"));
                    }
                }
                if (!SignedIn)
                {
                    Page = "<form method='post' action='" + Url.AbsolutePath + "'>User <input id='User' name='User'> Password <input id='Password' name='Password' type='password'> <input type='submit' value='Sign In'></form>";
                }
                else if (Request.Url.AbsolutePath == "/export" && File.Exists(ViewFile))
                {
                    Response.ContentType = "text/csv";
                    Response.AddHeader("Content-Disposition", "attachment; filename=Book1.csv");
                    Page = File.ReadAllText(ViewFile);
                }
                else if (Request.Url.AbsolutePath == "/grid" && File.Exists(ViewFile))
                {
                    string Rows = string.Concat(File.ReadAllLines(ViewFile).Select(Line => "<tr><td>" + string.Join("</td><td>", Line.Split(',').Select(WebUtility.HtmlEncode)) + "</td></tr>"));
                    Page = "<span title='Go to end'>&gt;|</span> <span title='Export Grid Data (Ctrl + Shift + E)' onclick='csv.hidden = false'>Export</span>"
                        + " <span id='csv' hidden title='Export To Comma Separated Values (CSV)' onclick='hc1.hidden = false'>CSV</span>"
                        + " <a id='hc1' hidden href='/export?view=" + HttpUtility.UrlEncode(View) + "'>Export</a><table>" + Rows + "</table>";
                }
                else if (Request.Url.AbsolutePath == "/grid")
                {
                    Page = "No data browser view named " + WebUtility.HtmlEncode(View) + ".";
                }
                else
                {
                    Page = "<span id='view' onclick='f.hidden = false'>Data Browser</span> <form id='f' hidden><input id='viewName'>"
                        + " <input type='button' value='OK' onclick=\"window.open('/grid?view=' + encodeURIComponent(viewName.value))\"></form>";
                }
                byte[] Body = Encoding.UTF8.GetBytes(Page);
                if (Response.ContentType == null)
                {
                    Response.ContentType = "text/html; charset=utf-8";
                }
                Response.OutputStream.Write(Body, 0, Body.Length);
                Response.Close();
            }
        }
    }
}
