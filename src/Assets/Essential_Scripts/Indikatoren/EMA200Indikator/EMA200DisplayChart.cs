/*
 * Draws smoothed EMA lines over a candle chart. On each kline event for the chosen resolution,
 * every configured entry gets an EMA of the candle closes, then a simple moving average of that
 * EMA. The result is plotted into the entry's graph category. The graph's vertical view is copied
 * from the candle chart's price range so the lines sit on the same scale as the candles.
 */
using ChartAndGraph;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Settings and latest results for one plotted line; the two result lists are not serialized and
/// are rebuilt on every data event.
/// </summary>
[Serializable]
public class EMADataEntry
{
    public string GraphCategory;

    public int EMALength = 200;

    public int SMALength = 9;

    /// <summary>
    /// Added to every plotted value, shifting the whole line up or down without changing its shape.
    /// </summary>
    public float Offset;

    [NonSerialized]
    public List<double> emaValues;

    [NonSerialized]
    public List<double> emaSMAValues;
}

public class EMA200DisplayChart : MonoBehaviour
{
    public GraphChart graphchart;
    public CandleChart candle;
    public List<EMADataEntry> emaDataEntries;


    public ChartResolution targetResolution;

    void Start()
    {
        FuturesTradingController.OnKlineDataRecieved += FuturesTradingController_OnKlineDataRecieved;
    }


    private void FuturesTradingController_OnKlineDataRecieved(CandleResponse obj)
    {
        if (obj.Resolution != targetResolution)
            return;

        List<double> closingPrices = obj.GetClosedPrices();

        if (graphchart != null && emaDataEntries != null)
        {
            // Every category is cleared before any is refilled, all inside one batch, so the graph
            // is rebuilt once per event.
            graphchart.DataSource.StartBatch();

            foreach (EMADataEntry emaDataEntry in emaDataEntries)
            {
                graphchart.DataSource.ClearCategory(emaDataEntry.GraphCategory);
            }

            foreach (EMADataEntry emaDataEntry in emaDataEntries)
            {
                emaDataEntry.emaValues = CalculateEMA(obj.candles, emaDataEntry.EMALength);

                emaDataEntry.emaSMAValues = CalculateSMA(emaDataEntry.emaValues, emaDataEntry.SMALength);

                // Starts at SMALength - 1 because earlier SMA slots hold zero placeholders; with
                // SMALength 9, indices 0 to 7 are left out and the line begins at x = 8.
                for (int i = emaDataEntry.SMALength - 1; i < closingPrices.Count; i++)
                {
                    graphchart.DataSource.AddPointToCategory(emaDataEntry.GraphCategory, i, (float)emaDataEntry.emaSMAValues[i] + emaDataEntry.Offset);
                }
            }

            graphchart.DataSource.EndBatch();

            // Size and centre come from the candle chart's extremes, e.g. min 100 and max 120 give
            // a view size of 20 around an origin of 110.
            graphchart.DataSource.VerticalViewSize = Mathf.Abs((float)(candle.DataSource.GetMinYValue() - candle.DataSource.GetMaxYValue()));
            graphchart.DataSource.VerticalViewOrigin = (candle.DataSource.GetMinYValue() + candle.DataSource.GetMaxYValue()) / 2;
        }
    }

    void OnDestroy()
    {
        FuturesTradingController.OnKlineDataRecieved -= FuturesTradingController_OnKlineDataRecieved;
    }

    // EMA-Berechnung
    private List<double> CalculateEMA(List<Candle> prices, int period)
    {
        List<double> emaList = new List<double>();

        // With fewer candles than the period the whole series is zeros, which also makes the SMA
        // over it zero.
        if (prices.Count < period)
        {
            for (int i = 0; i < prices.Count; i++)
            {
                emaList.Add(0);
            }

            return emaList;
        }

        // Seeded with the first close, not an average; with period 200 the multiplier is 2/201,
        // about 0.00995, so each close moves the EMA by under one percent of the gap.
        double multiplier = 2.0 / (period + 1);
        double ema = prices[0].close;
        emaList.Add(ema);

        for (int i = 1; i < prices.Count; i++)
        {
            ema = (prices[i].close - ema) * multiplier + ema;
            emaList.Add(ema);
        }

        return emaList;
    }

    private List<double> CalculateSMA(List<double> prices, int period)
    {
        List<double> smaList = new List<double>();

        // Example with period 3 and input 1, 2, 3, 4: output 0, 0, 2, 3, each value averaging
        // itself and the two before it.
        for (int i = 0; i < prices.Count; i++)
        {
            if (i < period - 1)
            {
                smaList.Add(0);
            }
            else
            {
                double sum = 0;

                for (int j = 0; j < period; j++)
                {
                    sum += prices[i - j];
                }

                double sma = sum / period;
                smaList.Add(sma);
            }
        }

        return smaList;
    }
}
