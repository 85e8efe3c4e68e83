/*
 * Tests the IP-location reader and the DNS-server and whois lookups directly, without running the
 * site. Each server lookup gets its own temporary SQLite file, built from the shipped schema and
 * seed rows plus per-test SQL. The whois test runs a local TCP listener on a background thread
 * that answers exactly two queries.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;
using NetworkLookup;
using Xunit;

public class LookupTests
{
	/// <summary>
	/// Data files are read from the source tree through PageTests.Root, not from the build output.
	/// </summary>
	static readonly string AppData = PageTests.Root + "site/App_Data/";

	[Theory]
	[InlineData("192.0.2.1", "地址:测试网络TEST-NET-1")]
	[InlineData("198.51.100.7", "地址:中国北京市")]
	[InlineData("203.0.113.200", "地址:中国 上海市")]
	[InlineData("100.64.0.1", "地址:未知IP!")]
	[InlineData("192.0.2", "无效的IP地址!")]
	[InlineData("www.example.com.cn", "无效的IP地址!")]
	public void IpsearchReadsEachKindOfRecord(string ip, string place)
	{
		// Only the tail is compared, so any prefix ipsearch puts before the place text is ignored.
		// A malformed address or a host name gives the invalid-address text instead.
		Assert.EndsWith(place, new IpLocator().ipsearch(AppData + "ip.dat", ip, "1"));
	}

	// The shipped schema and seed rows, each row's server renamed s + its id, then the given SQL.
	static string Database(string sql)
	{
		// Each call gets a new file, so rows one test adds or deletes never reach another test.
		string file = Path.GetTempFileName();
		using (SqliteConnection db = new SqliteConnection("Data Source=" + file))
		{
			db.Open();
			new SqliteCommand(File.ReadAllText(AppData + "dns.sql") + "update dns set server='s'||id;" + sql, db).ExecuteNonQuery();
		}
		return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + file;
	}

	[Theory]
	[InlineData("www.Example.NET", "s1")]
	[InlineData("a.com.cn", "s5")]
	[InlineData("x.et", "none")]
	[InlineData("example.xyz", "none")]
	public void FindDnsServerTakesTheLongestListedSuffix(string name, string server)
	{
		// The added com.cn row must beat the rows for its shorter parts. Mixed case still matches,
		// and x.et shows that a name merely ending in the letters of a listed suffix is not a
		// match.
		Assert.Equal(server, new dnssearch().FindDnsServer(name, Database("insert into dns(bs,server) values('com.cn','s5')"), "域名"));
	}

	[Fact]
	public void FindDnsServerForAnIpTakesTheIpRowElseTheConfig()
	{
		Assert.Equal("s4", new dnssearch().FindDnsServer("198.51.100.7", Database(""), "IP"));
		// Once the IP row is deleted, the server comes from configuration instead.
		Assert.Equal("whois.config.test", new dnssearch().FindDnsServer("198.51.100.7", Database("delete from dns where bs='IP查询'"), "IP"));
	}

	[Fact]
	public void QueryWhoisSendsTheNameAndEscapesEachLine()
	{
		// Port 0 lets the system pick a free port, which is read back before the queries.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		string query = "";
		new Thread(() =>
		{
			// Two connections, one for each QueryWhois call below.
			for (int i = 0; i < 2; i++)
				using (TcpClient client = listener.AcceptTcpClient())
				{
					NetworkStream stream = client.GetStream();
					// The listener reads one byte at a time until a newline, so query holds the
					// whole request line; it is checked only after QueryWhois has returned.
					for (query = ""; !query.EndsWith("\n"); ) query += (char)stream.ReadByte();
					byte[] answer = Encoding.UTF8.GetBytes("Registrant: <示例> & co\r\nStatus: ok\n");
					stream.Write(answer, 0, answer.Length);
				}
		}).Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		Assert.Equal("example.com的信息如下:Version 2.0<br>Registrant: &lt;示例&gt; &amp; co\r\n<br>Status: ok\r\n<br>",
			new dnssearch().QueryWhois("127.0.0.1", "example.com", port, 999).ToString());
		Assert.Equal("example.com\r\n", query);
		Assert.StartsWith("版权:示例工作室", new dnssearch().QueryWhois("127.0.0.1", "example.com", port, 0).ToString());
		listener.Stop();
	}
}
