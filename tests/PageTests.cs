using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

// Starts the site the way a user does, with the README's start command.
public class Site
{
	public Site()
	{
		// A nonzero exit fails every test in the class before any request is made.
		Process start = Process.Start("bash", PageTests.Root + "start.sh");
		start.WaitForExit();
		if (start.ExitCode != 0) throw new Exception("start.sh failed");
	}
}

public class PageTests : IClassFixture<Site>
{
	public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../"));

	static string Get(string page)
	{
		using (WebClient web = new WebClient())
			return Encoding.UTF8.GetString(web.DownloadData("http://127.0.0.1:8080/" + page));
	}

	// Posts the page back with its hidden fields and the given ones.
	static string Post(string page, string html, NameValueCollection fields)
	{
		// The pattern expects the attributes in the order type, name, id, value, and it reads only
		// hidden inputs.
		foreach (Match hidden in Regex.Matches(html, "type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
			if (fields[hidden.Groups[1].Value] == null) fields[hidden.Groups[1].Value] = hidden.Groups[2].Value;
		using (WebClient web = new WebClient())
			return Encoding.UTF8.GetString(web.UploadValues("http://127.0.0.1:8080/" + page, fields));
	}

	static string Lookup(string name, string kind)
	{
		return Post("dnsmanagement.aspx", Get("dnsmanagement.aspx"), new NameValueCollection { { "dns", name }, { "score", kind }, { "chk", "查询" } });
	}

	static string[] LastRow(string html, string pattern)
	{
		// Singleline lets a row span lines, and the lazy match keeps rows apart; the last row is
		// the one just added.
		string row = Regex.Matches(html, "<tr>(.*?)</tr>", RegexOptions.Singleline).Cast<Match>().Last().Value;
		return Regex.Matches(row, pattern).Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
	}

	[Fact]
	public void LookupPageShowsTheWhoisAnswerAndThePlace()
	{
		Assert.Contains("Domain Name: EXAMPLE.COM", Lookup("example.com", "域名"));
		string ip = Lookup("203.0.113.9", "IP");
		Assert.Contains("地址:中国 上海市", ip);
		Assert.Contains("netname: TEST-NET-3", ip);
	}

	[Fact]
	public void ManagementPageAddsUpdatesAndDeletesARow()
	{
		// The add button puts a new row in edit mode, and that row should show exactly three text
		// boxes.
		string page = Post("data.aspx", Get("data.aspx"), new NameValueCollection { { "add", "添加" } });
		string[] boxes = LastRow(page, "<input type=\"text\"[^>]* name=\"([^\"]*)\"");
		Assert.Equal(3, boxes.Length);
		// The first postback link in the edit row saves the values typed into the boxes.
		page = Post("data.aspx", page, new NameValueCollection { { boxes[0], "test" }, { boxes[1], "localhost" }, { boxes[2], "测试" },
			{ "__EVENTTARGET", LastRow(page, "__doPostBack\\(&#39;([^&]*)&#39;")[0] } });
		// Skip(1) drops the row's first cell, leaving the three saved values.
		Assert.Equal(new[] { "test", "localhost", "测试" }, LastRow(page, "<td>([^<]*)</td>").Skip(1));
		// The new test row sends example.test to localhost, whose whois answer shows up on the
		// lookup page.
		Assert.Contains("No match for &quot;example.test&quot;", Lookup("example.test", "域名"));
		// The row's second postback link deletes it, and the page then no longer shows the row.
		page = Post("data.aspx", page, new NameValueCollection { { "__EVENTTARGET", LastRow(page, "__doPostBack\\(&#39;([^&]*)&#39;")[1] } });
		Assert.DoesNotContain("<td>test</td>", page);
	}
}
