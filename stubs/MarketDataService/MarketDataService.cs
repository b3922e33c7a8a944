// Local stand-in for the two market-data services that the downloader plug-ins call (StockData and
// Alpha Vantage), for tests and offline runs; it is not their code. It listens on
// http://127.0.0.1:PORT/ only (PORT: first argument, else MARKETDATA_PORT, else 5080) and answers in
// the shapes the plug-ins read: StockData below any root (data/intraday, data/eod,
// entity/exchange/list, entity/search), Alpha Vantage at /query and /physical_currency_list/.
// Keys, exchanges, instruments and currencies come from data.json beside the exe; every price is
// derived from the symbol and the time asked. Times are exchange-local (UTC for FX), without offset.
using System.Collections.Specialized;
using System.Globalization;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MarketDataService;

internal static class Program
{
    private const int IntradayFull = 6 * 288, DailyFull = 20 * 365, Compact = 100;
    private static JObject s_data = new();

    private static void Main(string[] args)
    {
        string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("MARKETDATA_PORT") ?? "5080";
        s_data = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json")));
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        Console.WriteLine($"MarketDataService listening on http://127.0.0.1:{port}/");
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            ThreadPool.QueueUserWorkItem(_ => Serve(context));
        }
    }

    private static void Serve(HttpListenerContext context)
    {
        NameValueCollection query = context.Request.QueryString;
        string path = context.Request.Url.AbsolutePath, type = "application/json", body;
        int status = 200;
        try
        {
            if (path.EndsWith("/physical_currency_list/"))
            {
                type = "text/csv";
                body = "currency code,currency name\r\n" + string.Concat(Items("currencies").Select(c => $"{c["code"]},{c["name"]}\r\n"));
            }
            else if (path.EndsWith("/query"))
                body = AlphaVantage(query).ToString(Formatting.None);
            else
                (status, body) = StockData(path, query);
        }
        catch (Exception e)
        {
            (status, body) = (500, Error("server_error", e.Message));
        }
        byte[] bytes = Encoding.UTF8.GetBytes(body);
        context.Response.StatusCode = status;
        context.Response.ContentType = type + "; charset=utf-8";
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }

    private static (int, string) StockData(string path, NameValueCollection query)
    {
        if (!Accepted(query["api_token"]))
            return (401, Error("invalid_api_token", "Invalid API token."));
        string symbol = query["symbols"] ?? "";
        JObject? instrument = Instrument(symbol);
        IEnumerable<JObject> data;
        if (path.EndsWith("/data/intraday"))
            data = instrument is null ? [] : Bars(symbol, Now(Zone(instrument)), IntradayFull, false)
                .Select(b => new JObject { ["date"] = b.Time.ToString("s"), ["ticker"] = symbol, ["data"] = Ohlc(b) });
        else if (path.EndsWith("/data/eod"))
        {
            DateTime last = Now(instrument is null ? TimeZoneInfo.Local : Zone(instrument)).Date;
            DateTime from = DateTime.ParseExact(query["date_from"] ?? last.ToString("yyyy-MM-dd"), "yyyy-MM-dd", CultureInfo.InvariantCulture);
            bool known = instrument is not null || symbol.Length == 6 && IsCurrency(symbol.Substring(0, 3)) && IsCurrency(symbol.Substring(3));
            data = !known ? [] : Bars(symbol, last, Math.Max(0, (last - from).Days + 1), true)
                .Select(b => { var row = Ohlc(b); row.AddFirst(new JProperty("date", b.Time.ToString("s"))); return row; });
        }
        else if (path.EndsWith("/entity/exchange/list"))
            data = Items("exchanges");
        else if (path.EndsWith("/entity/search"))
        {
            var symbols = query["symbols"]?.Split(',');
            data = Items("instruments")
                .Where(i => symbols is not null ? symbols.Contains((string)i["symbol"]!, StringComparer.OrdinalIgnoreCase) : Matches(i, query["search"] ?? ""))
                .Select(i => new JObject { ["symbol"] = i["symbol"], ["name"] = i["name"], ["type"] = i["type"], ["exchange"] = i["exchange"], ["exchange_long"] = Exchange(i)["exchange_long"], ["country"] = Exchange(i)["country"] });
        }
        else
            return (404, Error("endpoint_not_found", "Unknown endpoint."));
        var array = new JArray(data);
        return (200, new JObject { ["meta"] = new JObject { ["returned"] = array.Count }, ["data"] = array }.ToString(Formatting.None));
    }

    private static JObject AlphaVantage(NameValueCollection query)
    {
        if (!Accepted(query["apikey"]))
            return new JObject { ["Error Message"] = "The parameter apikey is invalid or missing." };
        string function = query["function"] ?? "", symbol = query["symbol"] ?? "", from = query["from_symbol"] ?? "", to = query["to_symbol"] ?? "";
        bool full = query["outputsize"] == "full";
        string size = full ? "Full size" : "Compact";
        JObject? instrument = Instrument(symbol);
        TimeZoneInfo utc = TimeZoneInfo.Utc;
        switch (function)
        {
            case "SYMBOL_SEARCH":
                string keywords = query["keywords"] ?? "";
                return new JObject
                {
                    ["bestMatches"] = new JArray(Items("instruments").Where(i => Matches(i, keywords))
                        .OrderByDescending(i => Score(i, keywords))
                        .Select(i => new JObject
                        {
                            ["1. symbol"] = i["symbol"], ["2. name"] = i["name"], ["3. type"] = i["type"],
                            ["4. region"] = Exchange(i)["region"], ["5. marketOpen"] = Exchange(i)["open"], ["6. marketClose"] = Exchange(i)["close"],
                            ["7. timezone"] = $"UTC{Zone(i).GetUtcOffset(DateTime.UtcNow).Hours:+00;-00;+00}", ["8. currency"] = i["currency"],
                            ["9. matchScore"] = Score(i, keywords).ToString("0.0000", CultureInfo.InvariantCulture),
                        }))
                };
            case "TIME_SERIES_INTRADAY" when instrument is not null:
                return Series("Time Series (5min)", symbol, Zone(instrument), false, full ? IntradayFull : Compact, "5. volume",
                    "Information", "Intraday (5min) open, high, low, close prices and volume", "Symbol", symbol, "Last Refreshed", "", "Interval", "5min", "Output Size", size, "Time Zone", Zone(instrument).Id);
            case "TIME_SERIES_DAILY_ADJUSTED" when instrument is not null:
                return Series("Time Series (Daily)", symbol, Zone(instrument), true, full ? DailyFull : Compact, "6. volume",
                    "Information", "Daily Time Series with Splits and Dividend Events", "Symbol", symbol, "Last Refreshed", "", "Output Size", size, "Time Zone", Zone(instrument).Id);
            case "FX_INTRADAY" when IsCurrency(from) && IsCurrency(to):
                return Series("Time Series FX (5min)", from + to, utc, false, full ? IntradayFull : Compact, null,
                    "Information", "FX Intraday (5min) Time Series", "From Symbol", from, "To Symbol", to, "Last Refreshed", "", "Interval", "5min", "Output Size", size, "Time Zone", "UTC");
            case "FX_DAILY" when IsCurrency(from) && IsCurrency(to):
                return Series("Time Series FX (Daily)", from + to, utc, true, full ? DailyFull : Compact, null,
                    "Information", "Forex Daily Prices (open, high, low, close)", "From Symbol", from, "To Symbol", to, "Output Size", size, "Last Refreshed", "", "Time Zone", "UTC");
            default:
                return new JObject { ["Error Message"] = $"Invalid API call. Please retry or check the parameters of {function}." };
        }
    }

    /// <summary>Alpha Vantage series: a numbered "Meta Data" from name/value pairs, then the bars newest first.</summary>
    private static JObject Series(string root, string symbol, TimeZoneInfo zone, bool daily, int count, string? volumeKey, params string[] meta)
    {
        DateTime last = daily ? Now(zone).Date : Now(zone);
        var metaData = new JObject();
        for (int i = 0; i < meta.Length; i += 2)
            metaData[$"{i / 2 + 1}. {meta[i]}"] = meta[i] == "Last Refreshed" ? last.ToString(daily ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss") : meta[i + 1];
        var series = new JObject();
        foreach (var b in Bars(symbol, last, count, daily))
        {
            string F(decimal v) => v.ToString("0.0000", CultureInfo.InvariantCulture);
            // Highs and lows are just the larger and smaller of open and close, and volume is
            // always "1000", whereas Alpha Vantage reports each bar's traded range and volume.
            var row = new JObject { ["1. open"] = F(b.Open), ["2. high"] = F(Math.Max(b.Open, b.Close)), ["3. low"] = F(Math.Min(b.Open, b.Close)), ["4. close"] = F(b.Close) };
            // The adjusted close equals the close, and the dividend and split fields are absent,
            // unlike Alpha Vantage's daily adjusted series, which adjusts for and reports those
            // events.
            if (volumeKey == "6. volume")
                row["5. adjusted close"] = F(b.Close);
            if (volumeKey is not null)
                row[volumeKey] = "1000";
            series[b.Time.ToString(daily ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss")] = row;
        }
        return new JObject { ["Meta Data"] = metaData, [root] = series };
    }

    /// <summary>Bars newest first: 5-minute bars open at their time, daily bars at 09:30 and close at 16:00.</summary>
    private static IEnumerable<(DateTime Time, decimal Open, decimal Close)> Bars(string symbol, DateTime last, int count, bool daily)
    {
        for (int i = 0; i < count; i++)
        {
            // Bars are made for every day and every 5 minutes around the clock, weekends included,
            // while the real services skip days and hours without trading.
            DateTime t = daily ? last.AddDays(-i) : last.AddMinutes(-5 * i);
            yield return daily ? (t, Price(symbol, t.AddHours(9.5)), Price(symbol, t.AddHours(16))) : (t, Price(symbol, t), Price(symbol, t.AddMinutes(5)));
        }
    }

    /// <summary>A base from a hash of the symbol (instruments 10-500, FX pairs 0.5-2), moved by two smooth waves of time.</summary>
    private static decimal Price(string symbol, DateTime time)
    {
        uint hash = 2166136261;
        foreach (char c in symbol.ToUpperInvariant())
            hash = (hash ^ c) * 16777619;
        double basePrice = Instrument(symbol) is null ? 0.5 + hash % 1500 / 1000.0 : 10 + hash % 49000 / 100.0;
        double minutes = (time - new DateTime(2000, 1, 1)).TotalMinutes;
        return Math.Round((decimal)(basePrice * (1 + 0.08 * Math.Sin(minutes / 43200 + hash % 7) + 0.01 * Math.Sin(minutes / 47 + hash % 5))), 4);
    }

    private static JObject Ohlc((DateTime Time, decimal Open, decimal Close) b)
        => new() { ["open"] = b.Open, ["high"] = Math.Max(b.Open, b.Close), ["low"] = Math.Min(b.Open, b.Close), ["close"] = b.Close, ["volume"] = 1000 };

    /// <summary>The current exchange-local time on the 5-minute grid.</summary>
    private static DateTime Now(TimeZoneInfo zone)
    {
        DateTime now = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, zone);
        return new DateTime(now.Ticks - now.Ticks % (5 * TimeSpan.TicksPerMinute));
    }

    private static IEnumerable<JObject> Items(string name) => s_data[name]!.Children<JObject>();
    private static bool Accepted(string? key) => key is not null && s_data["apiKeys"]!.Values<string>().Contains(key);
    private static bool IsCurrency(string code) => Items("currencies").Any(c => (string)c["code"]! == code);
    private static JObject? Instrument(string symbol) => Items("instruments").FirstOrDefault(i => string.Equals((string)i["symbol"]!, symbol, StringComparison.OrdinalIgnoreCase));
    private static JObject Exchange(JObject instrument) => Items("exchanges").First(e => (string)e["exchange"]! == (string)instrument["exchange"]!);
    private static TimeZoneInfo Zone(JObject instrument) => TimeZoneInfo.FindSystemTimeZoneById((string)Exchange(instrument)["timezone_name"]!);
    private static bool Matches(JObject i, string text) => text.Length > 0 && ((string)i["symbol"]! + "\n" + (string)i["name"]!).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
    private static double Score(JObject i, string text) => string.Equals((string)i["symbol"]!, text, StringComparison.OrdinalIgnoreCase) ? 1 : 0.5;
    private static string Error(string code, string message) => new JObject { ["error"] = new JObject { ["code"] = code, ["message"] = message } }.ToString(Formatting.None);
}
