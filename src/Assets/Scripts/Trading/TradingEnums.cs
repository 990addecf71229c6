/// <summary>
/// Trading enums for chart resolutions, order types and sides, tick and trigger price sources,
/// offset units and symbols. Resolution names start with an underscore because C# identifiers
/// cannot begin with a digit.
/// </summary>
public enum ChartResolution
{
    _1m,
    _5m,
    _15m,
    _30m,
    _1h,
    _4h,
    _12h,
    _1d,
    _1w
}

public enum LimitPriceOffsetUnit
{
    QUOTE_CURRENCY,
    PERCENT
}

public enum OrderType
{
    lmt,
    post,
    mkt,
    stp,
    take_profit,
    ioc,
    trailing_stop
}

public enum Side
{
    buy,
    sell
}

public enum TickType
{
    spot,
    mark,
    trade
}

public enum TradingSymbols
{
    PF_XBTUSD
}

public enum TrailingStopDeviationUnit
{
    PERCENT,
    QUOTE_CURRENCY
}

public enum TriggerSignal
{
    mark,
    spot,
    last
}
