// Stand-in for the licensing server, which can't be had here. It always refuses: every request,
// whatever its path, key or settings, gets the server's refusal "[ET-yyyyMMdd]0<reason>[-ET]".
// Usage: LicenseServer [prefix]   (default http://127.0.0.1:8085/)
using System.Net;
using System.Text;

string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8085/";
HttpListener listener = new HttpListener();
listener.Prefixes.Add(prefix);
listener.Start();
Console.WriteLine($"Refusing licensing server stand-in listening on {prefix}");

while (true)
{
    HttpListenerContext context = await listener.GetContextAsync();
    try
    {
        byte[] body = Encoding.ASCII.GetBytes($"[ET-{DateTime.UtcNow:yyyyMMdd}]0Refused by the stand-in licensing server[-ET]");
        context.Response.ContentLength64 = body.Length;
        context.Response.OutputStream.Write(body);
        context.Response.Close();
    }
    catch (Exception e)
    {
        Console.Error.WriteLine(e.Message);
    }
}
