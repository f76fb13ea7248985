/*
 * Renders a page inside a temporary ASP.NET application and checks the script it writes. The test
 * copies the library, this test assembly and the page into a new folder, creates an application
 * host there and renders the page through PageHost. It deletes the folder before asserting on the
 * returned HTML, so the assertions only see text.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using DrameNo;
using Xunit;

namespace DrameNo.Tests
{
    /// <summary>
    /// Runs a page request inside an ASP.NET application domain.
    /// </summary>
    public class PageHost : MarshalByRefObject
    {
        /// <summary>
        /// Runs in the hosted application's domain, and because the class derives from
        /// MarshalByRefObject the caller holds a proxy and only the rendered string crosses back.
        /// </summary>
        public string Render(string page)
        {
            StringWriter output = new StringWriter();
            HttpRuntime.ProcessRequest(new SimpleWorkerRequest(page, "", output));
            return output.ToString();
        }
    }

    public class WebUtilsTests
    {
        [Fact]
        public void EveryScriptReachesTheRenderedPage()
        {
            string site = Path.Combine(Path.GetTempPath(), "drameno-web-" + Guid.NewGuid().ToString("N"));
            string bin = Path.Combine(site, "bin");
            Directory.CreateDirectory(bin);
            string here = AppDomain.CurrentDomain.BaseDirectory;
            // CreateApplicationHost loads PageHost from the site's bin folder, so both assemblies
            // have to be copied there.
            foreach (string dll in new[] { "DrameNo.dll", "DrameNo.Tests.dll" })
                File.Copy(Path.Combine(here, dll), Path.Combine(bin, dll));
            File.Copy(Path.Combine(here, "WebUtilsPage.aspx"), Path.Combine(site, "WebUtilsPage.aspx"));

            string html;
            try
            {
                PageHost host = (PageHost)ApplicationHost.CreateApplicationHost(typeof(PageHost), "/", site);
                html = host.Render("WebUtilsPage.aspx");
            }
            finally
            {
                // The folder is removed even when hosting or rendering throws.
                Directory.Delete(site, true);
            }

            Assert.Contains("<SCRIPT LANGUAGE='JScript'>window.open('a.aspx')</SCRIPT>", html);
            Assert.Contains("window.open('b.aspx', '_self', '', true )", html);
            Assert.Contains("var top = (this.screen.height-200)/2;var left = (this.screen.width-300)/2;window.open('c.aspx', null, 'height=200, width=300, left='+left+', top='+top+', resizable=1, scrollbars=0')", html);
            Assert.Contains("window.open('d.aspx', null, 'height=480, width=640, left='+left+', top='+top+', resizable=1, scrollbars=1')", html);
            Assert.Contains("showModalDialog('e.aspx', null, 'dialogHeight: 100px; dialogWidth: 400px;", html);
            Assert.Contains("window.close();", html);
            Assert.Contains("parent.close();", html);
            Assert.Contains("window.alert( \"Saved\");", html);
            // The quote, the backslashes and the newline in the message come out escaped for a
            // JScript string.
            Assert.Contains("window.alert( \"Not saved: \\\"C:\\\\data\\\"\\nTry again\");", html);
            Assert.Contains("window.returnValue=42;", html);
            Assert.Contains("theform = document.forms[\"form1\"];", html);
            Assert.Contains("name=\"__EVENTTARGET\"", html);
            Assert.Contains("name=\"__EVENTARGUMENT\"", html);
        }
    }
}
