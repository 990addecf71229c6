/*
 * Plain data shapes for futures trading: an order placement request, an order cancellation request
 * and the open-positions reply.
 */
using ChartAndGraph;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using UnityEngine;
using UnityEngine.Networking;


/// <summary>
/// Fields of nullable types can be left null when an order does not need them.
/// </summary>
public class SendOrderRequest
{
    public string symbol;

    public OrderType orderType;

    public Side side;

    public double size;

    public double? limitPrice;

    public double? stopPrice;

    public string cliOrdId;

    public TriggerSignal? triggerSignal;

    public bool? reduceOnly;

    public double? trailingStopMaxDeviation;

    public TrailingStopDeviationUnit? trailingStopDeviationUnit;

    public double? limitPriceOffsetValue;

    public LimitPriceOffsetUnit? limitPriceOffsetUnit;

    public string processBefore;
}

public class CancelOrderRequest
{
    public string order_id;

    public string cliOrdId;

    public string processBefore;
}


/// <summary>
/// Marked Serializable, unlike the two request classes above.
/// </summary>
[Serializable]
public class OpenPosition
{
    public string side;
    public string symbol;
    public double price;
    public DateTime fillTime;
    public double size;
    public double unrealizedFunding;
    public string pnlCurrency;
    public double maxFixedLeverage;
}

/// <summary>
/// Holds the result string, the server time and the list of OpenPosition items.
/// </summary>
[Serializable]
public class OpenPositionsResponse
{
    public string result;
    public List<OpenPosition> openPositions;
    public DateTime serverTime;
}
