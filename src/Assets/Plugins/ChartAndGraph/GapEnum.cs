/*
 * Four calendar intervals, ordered from Day (0) up to Year (3).
 */
namespace ChartAndGraph
{
    public enum GapEnum
    {
        Day,
        Week,
        Month,
        Year
    }
}
