// Stand-in for the whois servers that table dns names, which can't be reached here: listens on
// 127.0.0.1 (port 43 unless a second argument gives another), reads one query line, answers it from
// the records file that the first argument names, or with a "No match" line, and closes the connection.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

class WhoisServer
{
	static void Main(string[] args)
	{
		string[] records = File.ReadAllText(args[0]).Replace("\r", "").Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries);
		TcpListener listener = new TcpListener(IPAddress.Loopback, args.Length > 1 ? int.Parse(args[1]) : 43);
		listener.Start();
		while (true)
			using (TcpClient client = listener.AcceptTcpClient())
			{
				NetworkStream stream = client.GetStream();
				string query = (new StreamReader(stream).ReadLine() ?? "").Trim().ToLower();
				string answer = "No match for \"" + query + "\".\n";
				foreach (string record in records)
					if (Matches(record.Split('\n')[0], query)) answer = record.Substring(record.IndexOf('\n') + 1);
				byte[] bytes = Encoding.UTF8.GetBytes(answer.Replace("\n", "\r\n"));
				stream.Write(bytes, 0, bytes.Length);
			}
	}

	// A record's first line is a domain name, or an IPv4 block written "first - last".
	static bool Matches(string key, string query)
	{
		string[] block = key.Split(new[] { " - " }, StringSplitOptions.None);
		IPAddress ip;
		if (block.Length < 2 || !IPAddress.TryParse(query, out ip)) return key == query;
		return Number(block[0]) <= Number(query) && Number(query) <= Number(block[1]);
	}

	static uint Number(string ip)
	{
		byte[] bytes = IPAddress.Parse(ip).GetAddressBytes();
		Array.Reverse(bytes);
		return BitConverter.ToUInt32(bytes, 0);
	}
}
