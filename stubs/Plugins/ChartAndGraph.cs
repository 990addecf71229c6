// Stand-in for the third-party asset Chart And Graph (not its code): only the members the game calls. A chart's data source
// keeps the points or candles put into its categories (a category is made by its first use); nothing is drawn, so a batch
// (StartBatch ... EndBatch, after which the asset redraws) changes nothing here.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ChartAndGraph
{
    public class ChartData<T>
    {
        public readonly Dictionary<string, List<T>> Categories = new Dictionary<string, List<T>>();

        public void StartBatch() { }

        public void EndBatch() { }

        public void ClearCategory(string category) => Category(category).Clear();

        protected List<T> Category(string name) => Categories.TryGetValue(name, out var items) ? items : Categories[name] = new List<T>();
    }

    public class GraphData : ChartData<(double x, double y)>
    {
        public double VerticalViewSize { get; set; }
        public double VerticalViewOrigin { get; set; }

        public void AddPointToCategory(string category, double x, double y) => Category(category).Add((x, y));
    }

    public class CandleChartData : ChartData<CandleChartData.CandleValue>
    {
        public class CandleValue
        {
            public double Open, High, Low, Close, Start, Duration;

            public CandleValue(double open, double high, double low, double close, double start, double duration) =>
                (Open, High, Low, Close, Start, Duration) = (open, high, low, close, start, duration);
        }

        public void AddCandleToCategory(string category, CandleValue candle) => Category(category).Add(candle);

        // The lowest low and highest high of all categories' candles (0 with none).
        public double GetMinYValue() => Categories.Values.SelectMany(c => c).Select(c => c.Low).DefaultIfEmpty().Min();
        public double GetMaxYValue() => Categories.Values.SelectMany(c => c).Select(c => c.High).DefaultIfEmpty().Max();
    }

    public class GraphChart : MonoBehaviour
    {
        public GraphData DataSource { get; } = new GraphData();
    }

    public class CandleChart : MonoBehaviour
    {
        public CandleChartData DataSource { get; } = new CandleChartData();
    }
}
