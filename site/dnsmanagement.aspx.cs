/*
 * Runs a WHOIS lookup for the text in dns, using the query type chosen in score. It first gets a
 * WHOIS server for that input from the configured database, then queries it. For the IP type,
 * location text from the configured ipdata file is put before the WHOIS reply.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;

public class dnsip : System.Web.UI.Page
{
	public System.Web.UI.WebControls.DropDownList score;
	public System.Web.UI.WebControls.Label result;
	public System.Web.UI.WebControls.TextBox dns;
	public void dns_chk(object sender, System.EventArgs e)
	{
		NetworkLookup.dnssearch  search=new NetworkLookup.dnssearch();
		NetworkLookup.IpLocator  locator=new NetworkLookup.IpLocator();
		string  connstr="Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+Server.MapPath(((System.Collections.Specialized.NameValueCollection)ConfigurationSettings.GetConfig("jalvatro"))["database"].ToString());	
		string server=search.FindDnsServer(dns.Text,connstr,score.SelectedItem.Text);
		// FindDnsServer returns "none" when it finds no server; the page then shows a message
		// instead of running a query.
		if(server=="none")
			result.Text="无法定位你需要查询域名的WHOIS服务器,请及时更新数据库!";
		else
		{
		 if (score.SelectedItem.Text=="IP")
		 {
		    System.Text.StringBuilder whois=search.QueryWhois(server,dns.Text,43,999);
		    result.Text= locator.ipsearch(Server.MapPath(((System.Collections.Specialized.NameValueCollection)ConfigurationSettings.GetConfig("jalvatro"))["ipdata"].ToString()),dns.Text,"1")+"<br><br>"+whois.ToString();
		 }
		 else
		 {
		    System.Text.StringBuilder whois=search.QueryWhois(server,dns.Text,43,0);
		    result.Text=whois.ToString();
		 } 
		}  
	}
}
