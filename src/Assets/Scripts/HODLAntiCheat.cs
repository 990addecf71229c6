using System.Collections.Generic;
using System.Globalization;
using System.Linq;

// The run's checksum ("divine"): the game adds its score events into numbered slots as the run goes, and the checksum sent
// with a score lists the slots, so that the server can check the submitted score against the scores that made it.
public static class HODLAntiCheat
{
    static readonly SortedDictionary<(int, int), double> slots = new SortedDictionary<(int, int), double>();

    public static void AddDivine(int row, int column, float value)
    {
        slots.TryGetValue((row, column), out double sum);
        slots[(row, column)] = sum + value;
    }

    public static void ClearDivine()
    {
        slots.Clear();
    }

    // "row.column=sum" for each slot, in slot order, separated by ';'.
    public static string ProduceDivine()
    {
        return string.Join(";", slots.Select(slot => $"{slot.Key.Item1}.{slot.Key.Item2}={slot.Value.ToString(CultureInfo.InvariantCulture)}"));
    }
}
