/*
 * Plots MACD results for one chart resolution. On each kline event the closes go through a 12/26/9
 * MACDIndikator. The MACD and signal lines, histogram bars and cross markers are then redrawn from
 * scratch on a line graph and a candle-style histogram chart. The indicator is created once in
 * Start and reused, with each Calculate call refilling its results.
 */
using ChartAndGraph;
using System.Collections.Generic;
using UnityEngine;


public class MACDDisplayChart : MonoBehaviour
{
    public GraphChart graphchart;
    public CandleChart histogrammChart;

    public ChartResolution targetResolution;

    private MACDIndikator macdIndikator;

    void Start()
    {
        macdIndikator = new MACDIndikator(12, 26, 9);

        FuturesTradingController.OnKlineDataRecieved += FuturesTradingController_OnKlineDataRecieved;
    }


    private void FuturesTradingController_OnKlineDataRecieved(CandleResponse obj)
    {
        if (obj.Resolution != targetResolution)
            return;

        List<double> closingPrices = obj.GetClosedPrices();

        if (graphchart != null)
        {
            macdIndikator.Calculate(closingPrices);

            graphchart.DataSource.StartBatch();
            graphchart.DataSource.ClearCategory("MACD");
            graphchart.DataSource.ClearCategory("Signal");
            histogrammChart.DataSource.ClearCategory("Histogram");
            graphchart.DataSource.ClearCategory("GoldenCross");
            graphchart.DataSource.ClearCategory("DeathCross");

            // MACDLine, SignalLine and Histogram hold one value per close, so the same index
            // serves all three.
            for (int i = 0; i < closingPrices.Count; i++)
            {
                graphchart.DataSource.AddPointToCategory("MACD", i, (float)macdIndikator.MACDLine[i]);
                graphchart.DataSource.AddPointToCategory("Signal", i, (float)macdIndikator.SignalLine[i]);

                float histVal = (float)macdIndikator.Histogram[i];

                // Each histogram value becomes a candle with zero as one bound and histVal as the
                // other; which slots get histVal depends on the sign, and an exact zero takes the
                // second branch.
                if (histVal > 0)
                {
                    histogrammChart.DataSource.AddCandleToCategory("Histogram", new CandleChartData.CandleValue(0, histVal, 0, histVal, i, 1));
                }
                else
                {
                    histogrammChart.DataSource.AddCandleToCategory("Histogram", new CandleChartData.CandleValue(0, 0, histVal, histVal, i, 1));
                }
            }

            for (int i = 0; i < macdIndikator.GoldenCrossIndices.Count; i++)
            {
                int crossIndex = macdIndikator.GoldenCrossIndices[i];
                // Markers are placed on the signal line's value at the crossing index, so they sit
                // on the drawn signal line.
                graphchart.DataSource.AddPointToCategory("GoldenCross", crossIndex, (float)macdIndikator.SignalLine[crossIndex]);
            }

            for (int i = 0; i < macdIndikator.DeathCrossIndices.Count; i++)
            {
                int crossIndex = macdIndikator.DeathCrossIndices[i];
                graphchart.DataSource.AddPointToCategory("DeathCross", crossIndex, (float)macdIndikator.SignalLine[crossIndex]);
            }

            histogrammChart.DataSource.EndBatch();
            graphchart.DataSource.EndBatch();
        }
    }

    void OnDestroy()
    {
        FuturesTradingController.OnKlineDataRecieved -= FuturesTradingController_OnKlineDataRecieved;
    }
}
