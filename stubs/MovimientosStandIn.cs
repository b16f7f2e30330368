// Stand-in for the movements web service that VigiaKhipu posts account data to, which cannot be
// reached from here. It listens on 127.0.0.1 and answers a POST to each of the thirteen endpoints
// that MetodosKhipu calls: it reads the "name":"value" fields of the body, answers 200 with a text
// containing "Ok" when every field that endpoint needs is there and not empty, and 400 with an
// error text otherwise, and prints one line per request.
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

sealed class MovimientosStandIn
{
    static readonly string[] Saldos = { "AccountLink", "AccountNumber", "RutEmpresa" };
    static readonly string[] SaldosConMoneda = { "AccountLink", "AccountNumber", "Currency", "RutEmpresa" };
    static readonly string[] Rango = { "AccountLink", "AccountNumber", "RutEmpresa", "BookingDateStart", "BookingDateEnd" };
    static readonly string[] RangoConMoneda = { "AccountLink", "AccountNumber", "Currency", "RutEmpresa", "BookingDateStart", "BookingDateEnd" };

    // The fields each endpoint needs; names are compared without regard to case.
    static readonly Dictionary<string, string[]> Endpoints = new()
    {
        ["KhipuBciBookedRangeTransactionsPersonal"] = Rango,
        ["KhipuChileBookedRangeTransactions"] = RangoConMoneda,
        ["KhipuChilePendingCurrentDayBalances"] = SaldosConMoneda,
        ["KhipuChilePendingCurrentTransactions"] = SaldosConMoneda,
        ["KhipuSantanderBookedRangeTransactions"] = Rango,
        ["KhipuSantanderPendingCurrentBalances"] = Saldos,
        ["KhipuSantanderPendingCurrentTransactions"] = Saldos,
        ["KhipuScotiabankBookedRangeTransactions"] = Rango,
        ["KhipuScotiabankPendingCurrentBalances"] = Saldos,
        ["KhipuScotiabankPendingCurrentTransactions"] = Saldos,
        ["KhipuInternacionalBookedRangeTransactions"] = Rango,
        ["KhipuInternacionalPendingCurrentBalances"] = Saldos,
        ["KhipuInternacionalPendingCurrentTransactions"] = Saldos,
    };

    static readonly Regex Field = new("\"(\\w+)\"\\s*:\\s*\"([^\"]*)\"");

    readonly int port;

    public MovimientosStandIn(int port) => this.port = port;

    public void Run()
    {
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/api/");
        listener.Start();
        Console.WriteLine($"movimientos stand-in on 127.0.0.1:{port}");
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            var fields = Field.Matches(body).ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value, StringComparer.OrdinalIgnoreCase);
            string endpoint = context.Request.Url.Segments.Last();

            int status;
            string answer;
            if (context.Request.HttpMethod != "POST" || !Endpoints.TryGetValue(endpoint, out string[] needed))
            {
                status = 404;
                answer = $"Error: no endpoint {context.Request.HttpMethod} {endpoint}";
            }
            else
            {
                string[] missing = needed.Where(f => string.IsNullOrEmpty(fields.GetValueOrDefault(f))).ToArray();
                status = missing.Length == 0 ? 200 : 400;
                answer = missing.Length == 0 ? $"Ok: {endpoint} recibido" : $"Error: faltan {string.Join(", ", missing)}";
            }

            Console.WriteLine($"{endpoint} {string.Join(" ", fields.Select(f => $"{f.Key}={f.Value}"))} -> {status}");
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = status;
            context.Response.OutputStream.Write(bytes);
            context.Response.Close();
        }
    }
}
