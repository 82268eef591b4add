// Stand-in for the geo-IP web service GeoCountry asks (ip-api.com, a server that can't be had
// here; not its code): a small HTTP server on loopback that answers GET /json with the JSON
// fields GeoCountry reads: status, country, countryCode and query (the asking address). It is
// reached as the HTTP proxy (UseAsDefaultProxy, or http_proxy=http://127.0.0.1:PORT), so the
// game's address stays as it is. With no country set it answers status "fail".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public sealed class GeoIpStandInServer : IDisposable
{
    private readonly TcpListener _listener;
    private IWebProxy _previousWebRequestProxy;
    private IWebProxy _previousHttpClientProxy;
    private bool _proxySet;

    // port 0 picks a free port.
    public GeoIpStandInServer(string countryCode, int port = 0)
    {
        CountryCode = countryCode;
        _listener = new TcpListener(IPAddress.Loopback, port);
    }

    // The two-letter code answered; null or empty answers a failed lookup.
    public string CountryCode { get; set; }

    public int Port
    {
        get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
    }

    private int _requestCount;

    // How many lookups were answered.
    public int RequestCount
    {
        get { return _requestCount; }
    }

    public void Start()
    {
        _listener.Start();
        Task.Run(AcceptLoop);
    }

    // Makes .NET's web requests (WebRequest and HttpClient) go through this server until Dispose.
    public void UseAsDefaultProxy()
    {
        if (!_proxySet)
        {
            _previousWebRequestProxy = WebRequest.DefaultWebProxy;
            _previousHttpClientProxy = HttpClient.DefaultProxy;
            _proxySet = true;
        }
        var proxy = new WebProxy("http://127.0.0.1:" + Port.ToString(CultureInfo.InvariantCulture));
        WebRequest.DefaultWebProxy = proxy;
        HttpClient.DefaultProxy = proxy;
    }

    public void Dispose()
    {
        if (_proxySet)
        {
            WebRequest.DefaultWebProxy = _previousWebRequestProxy;
            HttpClient.DefaultProxy = _previousHttpClientProxy;
            _proxySet = false;
        }
        _listener.Stop();
    }

    private async Task AcceptLoop()
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = await _listener.AcceptTcpClientAsync();
            }
            catch (Exception)
            {
                return;
            }
            _ = Task.Run(() => Serve(client));
        }
    }

    private void Serve(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            string requestLine = reader.ReadLine();
            string line;
            while (!string.IsNullOrEmpty(line = reader.ReadLine()))
            {
            }
            if (requestLine == null)
            {
                return;
            }

            // "GET http://ip-api.com/json HTTP/1.1" through a proxy, "GET /json HTTP/1.1" directly.
            string[] parts = requestLine.Split(' ');
            string target = parts.Length > 1 ? parts[1] : string.Empty;
            Uri absolute;
            string path = Uri.TryCreate(target, UriKind.Absolute, out absolute) ? absolute.AbsolutePath : target;
            string asker = ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString();

            string status;
            string body;
            if (parts[0] == "GET" && path.TrimEnd('/') == "/json")
            {
                status = "200 OK";
                body = MiniJSON.Json.Serialize(Answer(asker));
                Interlocked.Increment(ref _requestCount);
            }
            else
            {
                status = "404 Not Found";
                body = "404 page not found";
            }

            byte[] content = Encoding.UTF8.GetBytes(body);
            string head = "HTTP/1.1 " + status + "\r\n" +
                          "Content-Type: application/json; charset=utf-8\r\n" +
                          "Content-Length: " + content.Length.ToString(CultureInfo.InvariantCulture) + "\r\n" +
                          "Connection: close\r\n\r\n";
            byte[] headBytes = Encoding.ASCII.GetBytes(head);
            stream.Write(headBytes, 0, headBytes.Length);
            stream.Write(content, 0, content.Length);
            stream.Flush();
        }
    }

    private Dictionary<string, object> Answer(string asker)
    {
        var answer = new Dictionary<string, object>();
        string code = CountryCode;
        if (string.IsNullOrEmpty(code))
        {
            answer["status"] = "fail";
            answer["message"] = "no country is set for " + asker;
        }
        else
        {
            answer["status"] = "success";
            answer["country"] = CountryName(code);
            answer["countryCode"] = code;
        }
        answer["query"] = asker;
        return answer;
    }

    // The English name of the country, or the code itself when .NET does not know it.
    private static string CountryName(string code)
    {
        try
        {
            return new RegionInfo(code).EnglishName;
        }
        catch (ArgumentException)
        {
            return code;
        }
    }
}
