/*
 * Runs the trading chart scene against locally started servers and recomputes its indicators from
 * the candles received, to compare them with the chart points. Ema gives the reference exponential
 * average, and Points reads one category of a GraphChart found by name. The test collects each
 * response through FuturesTradingController.OnKlineDataRecieved and checks the minute charts
 * against EMA200 and MACD. It then adds a second controller for five-minute candles and checks
 * that the minute charts keep their point counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChartAndGraph;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class TradingChartTests : EngineTest
    {
        // The exponential average as the rule goes: the first value, then each value weighs 2 / (length + 1).
        static List<double> Ema(IEnumerable<double> values, int length)
        {
            var ema = new List<double>();
            foreach (double value in values) ema.Add(ema.Count == 0 ? value : ema[^1] + (value - ema[^1]) * 2 / (length + 1));
            return ema;
        }

        static List<(double x, double y)> Points(string chart, string category) =>
            GameObject.Find(chart).GetComponent<GraphChart>().DataSource.Categories[category];

        [Fact]
        public void The_charts_show_the_exchanges_candles_with_their_EMA_and_MACD_and_ignore_candles_of_another_resolution()
        {
            // The server process is killed in finally, even when an assertion fails.
            var server = StartServers(out int port);
            try
            {
                // The game server address must be set before the scenes are registered and loaded.
                Host.Scenes.GameServer = $"http://127.0.0.1:{port}";
                Host.Scenes.Register();
                SceneManager.LoadScene(Host.Scenes.TradingChart);
                var responses = new List<CandleResponse>();
                FuturesTradingController.OnKlineDataRecieved += responses.Add;
                EngineLoop.Step(Frame);
                // After one frame the host's trading flow is removed, and the test then waits for
                // the first candle response.
                Object.DestroyImmediate(Object.FindObjectOfType<Host.HostTradingFlow>());
                RunUntil(() => responses.Count == 1);

                // The price chart holds the minute candles; the EMA200 (smoothed over 9) is drawn from the ninth on, in their range.
                var candles = responses[0].candles;
                var closes = candles.Select(c => c.close).ToList();
                // The price chart's closes must equal the response's closes in order.
                Assert.InRange(candles.Count, 250, 300);
                var price = GameObject.Find("PriceChart").GetComponent<CandleChart>().DataSource;
                Assert.Equal(closes, price.Categories["Candles"].Select(c => c.Close));
                var ema = Ema(closes, 200);
                var ema200 = Points("EMAChart", "EMA200");
                // EMA200 points run from x = 8, the ninth candle, to the last. Each point i - 8 is
                // the mean of ema[i-8..i], so the point at x = 8 averages ema[0..8].
                Assert.Equal((8d, candles.Count - 1d), (ema200[0].x, ema200[^1].x));
                foreach (int i in new[] { 8, 100, candles.Count - 1 })
                    Assert.Equal(ema.Skip(i - 8).Take(9).Average(), ema200[i - 8].y, 0.01);
                // The EMA chart's vertical view spans the highest high minus the lowest low.
                Assert.Equal(candles.Max(c => c.high) - candles.Min(c => c.low), GameObject.Find("EMAChart").GetComponent<GraphChart>().DataSource.VerticalViewSize, 0.01);

                // MACD = EMA12 - EMA26, its signal the EMA9 of it, the histogram their difference; crosses where MACD passes the signal.
                var macd = Ema(closes, 12).Zip(Ema(closes, 26), (fast, slow) => fast - slow).ToList();
                // The signal is a 9-length EMA of the MACD series, and the histogram candle's
                // close is MACD minus signal.
                var signal = Ema(macd, 9);
                foreach (int i in new[] { 30, candles.Count - 1 })
                {
                    Assert.Equal(macd[i], Points("MACDChart", "MACD")[i].y, 0.01);
                    Assert.Equal(signal[i], Points("MACDChart", "Signal")[i].y, 0.01);
                    Assert.Equal(macd[i] - signal[i], GameObject.Find("Histogram").GetComponent<CandleChart>().DataSource.Categories["Histogram"][i].Close, 0.01);
                }
                // A golden cross is an index where MACD rises from at or below the signal to above
                // it. The range starts at 1 because each index is compared with the one before.
                var golden = Enumerable.Range(1, macd.Count - 1).Where(i => macd[i] > signal[i] && macd[i - 1] <= signal[i - 1]);
                Assert.Equal(golden.Select(i => (double)i), Points("MACDChart", "GoldenCross").Select(p => p.x));

                // A feed of the last 12 five-minute candles: five minutes apart within the last hour, and the 1m charts keep theirs.
                long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                var feed = Object.FindObjectOfType<FuturesTradingController>().gameObject.AddComponent<FuturesTradingController>();
                (feed.BaseURL, feed.Resolution, feed.CandleCount) = (Host.Scenes.GameServer, ChartResolution._5m, 12);
                RunUntil(() => responses.Count == 2);
                var fives = responses[1].candles;
                Assert.Equal(ChartResolution._5m, responses[1].Resolution);
                Assert.InRange(fives.Count, 11, 12);
                // Candle times are in milliseconds, so five minutes is 300000 apart, and the first
                // must fall within the last hour, with seconds scaled by 1000.
                Assert.All(fives.Zip(fives.Skip(1)), pair => Assert.Equal(300000, pair.Second.time - pair.First.time));
                Assert.InRange(fives[0].time, (now - 3600) * 1000, now * 1000);
                // The minute charts keep their counts: EMA200 eight fewer than the candles, and
                // MACD one per candle.
                Assert.Equal(candles.Count - 8, Points("EMAChart", "EMA200").Count);
                Assert.Equal(candles.Count, Points("MACDChart", "MACD").Count);
            }
            finally { server.Kill(); }
        }
    }
}
