// Stands in for the web service the game posts its forms to: http://messaging.example/appmsg/msgsender.php (a message
// typed on the "Send message" screen) and .../appdatasender.php (the console's "edit" commands). It listens on
// 127.0.0.1 only, takes each form post (as a proxy sees it, "POST http://messaging.example/appmsg/... HTTP/1.1", or
// addressed to it directly, "POST /appmsg/... HTTP/1.1"), decodes the URL-encoded fields, prints them, appends them to a
// file and answers 200 with a short body. The game reaches it through the standard http_proxy environment variable.
//
//   dotnet run --project stubs/MessagingServer -- [PORT (8080)] [FILE (messages.txt)]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

static class Program
{
    static readonly string[] Paths = { "/appmsg/msgsender.php", "/appmsg/appdatasender.php" };

    static int Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
        string file = Path.GetFullPath(args.Length > 1 ? args[1] : "messages.txt");
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("Messaging service stand-in on http://127.0.0.1:" + port + "/ (forms kept in " + file + ")");
        Console.WriteLine("Point the game at it with: export http_proxy=http://127.0.0.1:" + port);
        while (true)
        {
            using (TcpClient client = listener.AcceptTcpClient())
            {
                client.ReceiveTimeout = 10000;
                try
                {
                    Serve(client.GetStream(), file);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Request failed: " + ex.Message);
                }
            }
        }
    }

    static void Serve(NetworkStream stream, string file)
    {
        string[] requestLine = ReadLine(stream).Split(' ');
        Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        for (string line = ReadLine(stream); line != ""; line = ReadLine(stream))
        {
            int colon = line.IndexOf(':');
            if (colon > 0)
                headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
        }
        if (requestLine.Length < 3)
            throw new InvalidDataException("bad request line");

        string method = requestLine[0];
        string target = requestLine[1];
        string path = target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ? new Uri(target).AbsolutePath : target.Split('?')[0];
        if (method != "POST" || Array.IndexOf(Paths, path) < 0)
        {
            Respond(stream, "404 Not Found", "not found\n");
            return;
        }

        string expect;
        if (headers.TryGetValue("Expect", out expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
            Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
        string length;
        byte[] body = new byte[headers.TryGetValue("Content-Length", out length) ? int.Parse(length) : 0];
        for (int read = 0; read < body.Length; )
        {
            int n = stream.Read(body, read, body.Length - read);
            if (n == 0)
                throw new EndOfStreamException("body cut short");
            read += n;
        }

        StringBuilder record = new StringBuilder();
        record.Append(DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss")).Append(" UTC  POST ").Append(path).Append('\n');
        foreach (string field in Encoding.UTF8.GetString(body).Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int equals = field.IndexOf('=');
            string name = WebUtility.UrlDecode(equals < 0 ? field : field.Substring(0, equals));
            string value = equals < 0 ? "" : WebUtility.UrlDecode(field.Substring(equals + 1));
            record.Append("  ").Append(name).Append(" = ").Append(value.Replace("\n", "\n    ")).Append('\n');
        }
        Console.Write(record);
        File.AppendAllText(file, record.Append('\n').ToString());
        Respond(stream, "200 OK", "received\n");
    }

    static string ReadLine(NetworkStream stream)
    {
        List<byte> line = new List<byte>();
        for (int b = stream.ReadByte(); b != '\n'; b = stream.ReadByte())
        {
            if (b < 0)
                throw new EndOfStreamException("connection closed");
            if (b != '\r')
                line.Add((byte)b);
        }
        return Encoding.ASCII.GetString(line.ToArray());
    }

    static void Respond(NetworkStream stream, string status, string body)
    {
        Write(stream, "HTTP/1.1 " + status + "\r\nContent-Type: text/plain\r\nContent-Length: " + Encoding.UTF8.GetByteCount(body) + "\r\nConnection: close\r\n\r\n" + body);
    }

    static void Write(NetworkStream stream, string text)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        stream.Write(bytes, 0, bytes.Length);
    }
}
