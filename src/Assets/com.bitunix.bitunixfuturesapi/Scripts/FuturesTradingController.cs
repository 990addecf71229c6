/*
 * Start runs one coroutine that repeatedly asks for the candles ending now, deserializes the JSON
 * into CandleResponse, stamps it with the inspector's resolution, redraws candleChart and passes
 * it to each subscriber of the static OnKlineDataRecieved event. A failed request is only logged,
 * and the next poll tries again.
 */
using ChartAndGraph;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;


public class Candle
{
    public long time;

    public double open;

    public double high;

    public double low;

    public double close;
}

public class CandleResponse
{
    public ChartResolution Resolution;

    public List<Candle> candles;

    public List<double> GetClosedPrices()
    {
        return candles.Select(candle => candle.close).ToList();
    }
}

// Polls the exchange's candles (charts API: /api/charts/v1/{tickType}/{symbol}/{resolution}?from=&to=, times in seconds)
// for the last CandleCount candles, fills the price chart and hands them to the indicators.
public class FuturesTradingController : MonoBehaviour
{
    public static event Action<CandleResponse> OnKlineDataRecieved;

    public string BaseURL = "http://127.0.0.1:5080";
    public TickType tickType = TickType.trade;
    public TradingSymbols symbol = TradingSymbols.PF_XBTUSD;
    public ChartResolution Resolution = ChartResolution._1m;
    public int CandleCount = 300;
    public float PollInterval = 60;

    public CandleChart candleChart;
    public string CandleCategory = "Candles";

    void Start()
    {
        StartCoroutine(PollCandles());
    }

    private IEnumerator PollCandles()
    {
        // Ends only when Unity stops the coroutine, for example when the object is deactivated or
        // destroyed.
        while (true)
        {
            // An enum name can't begin with a digit, so _1m becomes "1m" here; it is read on each
            // pass, so an inspector change applies at the next poll.
            string resolution = Resolution.ToString().TrimStart('_');
            long to = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            // Example: 300 candles at "1m" give from = to − 300 × 60 = to − 18000 seconds.
            long from = to - CandleCount * ResolutionSeconds(resolution);

            using (UnityWebRequest request = UnityWebRequest.Get($"{BaseURL}/api/charts/v1/{tickType}/{symbol}/{resolution}?from={from}&to={to}"))
            {
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    CandleResponse response = JsonConvert.DeserializeObject<CandleResponse>(request.downloadHandler.text);
                    response.Resolution = Resolution;

                    FillCandleChart(response.candles);
                    OnKlineDataRecieved?.Invoke(response);
                }
                else
                {
                    Debug.LogError("Kline request failed: " + request.error);
                }
            }

            // Waits after each attempt, failed or not, so the request's own time adds to the
            // cycle.
            yield return new WaitForSeconds(PollInterval);
        }
    }

    // The price chart: one candle per step, as the indicators plot one point per candle.
    private void FillCandleChart(List<Candle> candles)
    {
        if (candleChart == null)
            return;

        candleChart.DataSource.StartBatch();
        candleChart.DataSource.ClearCategory(CandleCategory);

        for (int i = 0; i < candles.Count; i++)
        {
            // X is the index i with width 1, so a candle's time field is ignored and gaps in time
            // close up on the chart.
            candleChart.DataSource.AddCandleToCategory(CandleCategory, new CandleChartData.CandleValue(candles[i].open, candles[i].high, candles[i].low, candles[i].close, i, 1));
        }

        candleChart.DataSource.EndBatch();
    }

    // "1m", "4h", "1d", "1w" in seconds.
    private static long ResolutionSeconds(string resolution)
    {
        // Only the last character picks the unit, and any letter but m, h or d counts as a week;
        // "4h" gives 4 × 3600 = 14400.
        long unit = resolution[^1] switch { 'm' => 60, 'h' => 3600, 'd' => 86400, _ => 604800 };
        return long.Parse(resolution[..^1]) * unit;
    }
}
