/*
 * Computes MACD from a price series: fast and slow EMAs, their difference as the MACD line, an EMA
 * of that line as the signal, and their gap as the histogram. It also records the indices where
 * the MACD line crosses the signal. Calculate must run before the result lists are read, and each
 * call clears the previous results first.
 */
using System.Collections.Generic;

public class MACDIndikator
{
    public int FastLength { get; private set; }
    public int SlowLength { get; private set; }
    public int SignalLength { get; private set; }

    public List<double> MACDLine { get; private set; }
    public List<double> SignalLine { get; private set; }
    public List<double> Histogram { get; private set; }

    public List<int> GoldenCrossIndices { get; private set; }
    public List<int> DeathCrossIndices { get; private set; }

    public MACDIndikator(int fastLength = 12, int slowLength = 26, int signalLength = 9)
    {
        FastLength = fastLength;
        SlowLength = slowLength;
        SignalLength = signalLength;

        MACDLine = new List<double>();
        SignalLine = new List<double>();
        Histogram = new List<double>();

        GoldenCrossIndices = new List<int>();
        DeathCrossIndices = new List<int>();
    }

    public void Calculate(List<double> prices)
    {
        MACDLine.Clear();
        SignalLine.Clear();
        Histogram.Clear();
        GoldenCrossIndices.Clear();
        DeathCrossIndices.Clear();

        List<double> emaFast = CalculateEMA(prices, FastLength);
        List<double> emaSlow = CalculateEMA(prices, SlowLength);

        for (int i = 0; i < prices.Count; i++)
        {
            MACDLine.Add(prices.Count < SlowLength ? 0 : emaFast[i] - emaSlow[i]); // no slow EMA yet: no MACD
        }

        // SignalLine is swapped for a new list here, while the other result lists are cleared and
        // refilled in place.
        SignalLine = CalculateEMA(MACDLine, SignalLength);

        for (int i = 0; i < MACDLine.Count; i++)
        {
            Histogram.Add(MACDLine[i] - SignalLine[i]);
        }

        DetectCrosses();
    }

    private List<double> CalculateEMA(List<double> prices, int period)
    {
        List<double> emaList = new List<double>();

        if (prices.Count < period)
        {
            for (int i = 0; i < prices.Count; i++)
            {
                emaList.Add(0);
            }

            return emaList;
        }

        // Seeded with the first value; for lengths 12 and 26 the multipliers are 2/13, about
        // 0.154, and 2/27, about 0.074.
        double multiplier = 2.0 / (period + 1);
        double ema = prices[0];
        emaList.Add(ema);

        for (int i = 1; i < prices.Count; i++)
        {
            ema = (prices[i] - ema) * multiplier + ema;
            emaList.Add(ema);
        }

        return emaList;
    }

    private void DetectCrosses()
    {
        for (int i = 1; i < MACDLine.Count; i++)
        {
            // A golden cross needs MACD strictly above the signal now and at or below it one step
            // earlier, e.g. 0.1 vs 0.2 then 0.3 vs 0.25 marks index i; equal values now count as
            // neither cross.
            if (MACDLine[i] > SignalLine[i] && MACDLine[i - 1] <= SignalLine[i - 1])
            {
                GoldenCrossIndices.Add(i);
            }

            if (MACDLine[i] < SignalLine[i] && MACDLine[i - 1] >= SignalLine[i - 1])
            {
                DeathCrossIndices.Add(i);
            }
        }
    }
}
