// Loopback stand-in for the exchange's candle API as FuturesTradingController calls it (not the exchange's code): the charts
// API of Kraken Futures, GET /api/charts/v1/{tickType}/{symbol}/{resolution}?from=&to= (epoch seconds), answering
// {"candles":[{"time":<ms>,"open":"..","high":"..","low":"..","close":"..","volume":".."}],"more_candles":false}. The market
// is exchange/candles.csv: 480 one-minute candles of PF_XBTUSD (made once: a random walk from 42000 in gaussian steps of
// 0.08 %, Python's random seeded with 14), placed in time when first asked so that the last one is the minute before; every
// tick type answers them. A coarser resolution merges the minutes into its periods, counted from the Unix epoch (first open,
// highest high, lowest low, last close, summed volume); the periods that start within [from, to] are answered.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Http;

static class Exchange
{
    record Minute(long time, double open, double high, double low, double close, double volume);

    static readonly string[] resolutions = { "1m", "5m", "15m", "30m", "1h", "4h", "12h", "1d", "1w" };

    static readonly Lazy<Minute[]> minutes = new Lazy<Minute[]>(() =>
    {
        var rows = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "exchange", "candles.csv")).Skip(1).ToArray();
        long last = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 60 * 60000 - 60000;
        return rows.Select((row, i) =>
        {
            var v = row.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return new Minute(last - (rows.Length - 1 - i) * 60000L, v[0], v[1], v[2], v[3], v[4]);
        }).ToArray();
    });

    static string Text(double value) => Math.Round(value, 4).ToString(CultureInfo.InvariantCulture);

    public static IResult Candles(string tickType, string symbol, string resolution, long? from, long? to)
    {
        if (symbol != "PF_XBTUSD" || !new[] { "spot", "mark", "trade" }.Contains(tickType) || !resolutions.Contains(resolution))
            return Results.Json(new { error = $"No candles for {tickType}/{symbol}/{resolution}" }, statusCode: 404);
        long period = long.Parse(resolution[..^1]) * resolution[^1] switch { 'm' => 60000L, 'h' => 3600000L, 'd' => 86400000L, _ => 604800000L };
        var candles = minutes.Value.GroupBy(m => m.time / period * period)
            .Where(p => p.Key >= (from ?? 0) * 1000 && p.Key <= (to ?? long.MaxValue / 1000) * 1000)
            .Select(p => new { time = p.Key, open = Text(p.First().open), high = Text(p.Max(m => m.high)), low = Text(p.Min(m => m.low)), close = Text(p.Last().close), volume = Text(p.Sum(m => m.volume)) });
        return Results.Json(new { candles, more_candles = false });
    }
}
