using System.IO;
using Xunit;

namespace CefSharp.Tests
{
    public class StartTests
    {
        [Fact]
        public void DataBoxLoginStartRewritesTheAddressAndFillsTheLogin()
        {
            using (ProgramRun run = new ProgramRun(
                "URL=https://mojedatovaschranka.cz/as/login", "AppName=Test", "ISDSName=user1", @"ISDSPassword=pa'ss\w").Start())
            {
                string output = run.WaitFor("[cef] loaded");
                Assert.False(File.Exists(run.Ini));
                Assert.Contains("[cef] navigate GET https://datovka.gov.cz/as/login?uri=https:%2F%2Fwww.datovka.gov.cz%2Fportal%2FISDS%2F", output);
                Assert.Contains("[cef] main frame ExecuteJavaScriptAsync", output);
                Assert.Contains("u.value = 'user1';", output);
                Assert.Contains(@"p.value = 'pa\'ss\\w';", output);
                Assert.Contains("SetPreference profile.password_manager_enabled ok=True", run.Log);
            }
        }
    }
}
