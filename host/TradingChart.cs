// The host's part of the trading chart scene: the exchange's candle feed (its address the servers' stand-in), the price
// candle chart and the EMA and MACD indicator charts beneath it, and a flow that prints what the indicators drew.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ChartAndGraph;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        public const string TradingChart = "TradingChart";

        static void BuildTradingChart()
        {
            var chart = new GameObject("TradingChart");
            var feed = chart.AddComponent<FuturesTradingController>();
            (feed.BaseURL, feed.candleChart) = (GameServer, Child(chart, "PriceChart").AddComponent<CandleChart>());

            var ema = Child(chart, "EMAChart").AddComponent<EMA200DisplayChart>();
            (ema.graphchart, ema.candle) = (ema.gameObject.AddComponent<GraphChart>(), feed.candleChart);
            ema.emaDataEntries = new List<EMADataEntry> { new EMADataEntry { GraphCategory = "EMA200" }, new EMADataEntry { GraphCategory = "EMA50", EMALength = 50 } };

            var macd = Child(chart, "MACDChart").AddComponent<MACDDisplayChart>();
            (macd.graphchart, macd.histogrammChart) = (macd.gameObject.AddComponent<GraphChart>(), Child(macd.gameObject, "Histogram").AddComponent<CandleChart>());

            chart.AddComponent<HostTradingFlow>();
        }
    }

    /// <summary>What the trader looks at: once the first candles are in, each chart's categories, their sizes and last values.</summary>
    public class HostTradingFlow : MonoBehaviour
    {
        IEnumerator Start()
        {
            CandleResponse data = null;
            FuturesTradingController.OnKlineDataRecieved += response => data ??= response;
            Debug.Log($"[host] asking the exchange for candles at {GetComponent<FuturesTradingController>().BaseURL}");
            yield return new WaitUntil(() => data != null);
            Debug.Log($"[host] {data.candles.Count} candles at {data.Resolution.ToString().TrimStart('_')}, last close {data.candles.Last().close}");
            foreach (var chart in GetComponentsInChildren<CandleChart>())
                foreach (var category in chart.DataSource.Categories)
                    Debug.Log($"[host] {chart.name}: {category.Key}, {category.Value.Count} candles, last close {category.Value.Last().Close:0.##}");
            foreach (var chart in GetComponentsInChildren<GraphChart>())
                foreach (var category in chart.DataSource.Categories)
                    Debug.Log($"[host] {chart.name}: {category.Key}, {category.Value.Count} points"
                        + (category.Value.Count > 0 ? $", first {category.Value[0].y:0.##} at {category.Value[0].x}, last {category.Value.Last().y:0.##} at {category.Value.Last().x}" : ""));
            var view = GetComponentInChildren<EMA200DisplayChart>().graphchart.DataSource;
            Debug.Log($"[host] EMAChart's vertical view: origin {view.VerticalViewOrigin:0.##}, size {view.VerticalViewSize:0.##}");
            Application.Quit();
        }
    }
}
