/*
 * Finds a whois server for a domain or an IP query and fetches the server's reply as HTML-escaped
 * text. FindDnsServer reads the dns table through OleDb: for kind "域名" it tries ever shorter
 * suffixes of the lowercased name against the comma-separated bs lists, and otherwise it takes the
 * row whose bs is 'IP查询' or the configured fallback. QueryWhois sends one query line to a server
 * and port, then escapes each reply line.
 */
using System;
using System.Data;
using System.IO;   
using System.Data.OleDb;
using System.Configuration;
using System.Text;
using System.Net.Sockets;
using System.Collections.Specialized;

namespace NetworkLookup
{
/*
  搜索类
*/
    public class dnssearch
    {
//域名处理
	public string FindDnsServer(string name,string connectionString,string kind)
	{
		OleDbConnection link =new OleDbConnection();
		link.ConnectionString =connectionString;
		link.Open();
		OleDbDataReader reader;
		OleDbCommand command;
		string sql;
		string whoisserver="";
		if(kind=="域名")
		{
			string spstr;
			string[] fen;
			fen=name.ToLower().Split('.');
			bool pd=true;
			for(int i=0;i<fen.Length;i++)
			{
				spstr="";
				for(int k=i;k<fen.Length;k++)
				{
					spstr+=fen[k];
					if(k<fen.Length-1)
						    spstr+=".";
				}
				sql="Select * from dns where bs like ?";
				command=new OleDbCommand(sql,link);
				// LIKE only narrows the candidates; the exact comparison against each
				// comma-separated entry decides the match.
				command.Parameters.AddWithValue("?","%"+spstr+"%");
				reader=command.ExecuteReader();
				while(reader.Read())
				{
					string bslist=reader["bs"].ToString();
					foreach(string entry in bslist.Split(','))
						if(entry==spstr)
						{
						   whoisserver=reader["server"].ToString();
						   pd=false;
						   break;
						}
					if(pd==false)
					   {
					       break;
					   }
				}
				reader.Close();
				if(pd==false)
				   {
				      break;
				   }
			}
			link.Close();
					
			// "none" means no suffix matched any entry.
			if(pd==true)
				return "none";
			else
				return whoisserver;
		}else
		{
			sql="select * from dns where bs='IP查询'";
			command=new OleDbCommand(sql,link);
			reader=command.ExecuteReader();
			if(reader.Read())
			{
				string server=reader["server"].ToString();
				reader.Close();
				link.Close();
				return server;
			}
			else
			{
				reader.Close();
				link.Close();
				// With no IP row in the table, the "ipwhois" entry of the "jalvatro" section is
				// used.
				return ((NameValueCollection)ConfigurationSettings.GetConfig("jalvatro"))["ipwhois"].ToString();
			}
		}	
	}
//查询处理
		public StringBuilder QueryWhois(string server,string cs2,int port,int cs4)
		{
		    StringBuilder sbre=new StringBuilder();
		    // A cs4 of 999 leaves out the banner line.
		    if(cs4!=999)
			   	sbre.Append("版权:示例工作室 Email:info@studio.example QQ:10000000<br>"+HtmlText(cs2)+"的信息如下:Version 2.0<br>");
			else
			  	sbre.Append(HtmlText(cs2)+"的信息如下:Version 2.0<br>");
		    TcpClient tc=new TcpClient();
		    try
		    {
		        tc.Connect(server,port);
		        // Encoding.ASCII turns characters outside ASCII into '?'; the reply is read as
		        // UTF-8 until the server closes the connection.
		        Byte[] bytes=Encoding.ASCII.GetBytes(cs2+"\r\n");
		        Stream str=tc.GetStream();
		        str.Write(bytes,0,bytes.Length);
		        StreamReader sr=new StreamReader(tc.GetStream(),Encoding.UTF8);
		        string sa;
		        while((sa=sr.ReadLine())!=null)
		            sbre.Append(HtmlText(sa)+"\r\n<br>");
		        sr.Close();
		    }
		    finally
		    {
		        // The client is closed even when connecting or reading throws, and the exception
		        // still reaches the caller.
		        tc.Close();
		    }
		    return sbre;
		}

		private static string HtmlText(string s)
		{
		    if(s==null) return "";
		    return s.Replace("&","&amp;").Replace("<","&lt;").Replace(">","&gt;").Replace("\"","&quot;").Replace("'","&#39;");
		}
    }
}
