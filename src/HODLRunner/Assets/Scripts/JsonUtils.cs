/*
 * Turns a Newtonsoft JSON token tree into plain objects and reads values from it by dotted path.
 * ConvertToken maps objects to Dictionary<string, object>, arrays to List<object>, integers to
 * long, floats to double, booleans to bool, null to null and any other token to its text.
 * ParseJson always returns a dictionary, so a root array or scalar is wrapped under "_array" or
 * "_value", and GetValue unwraps these.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public static class JsonUtils
{
  public static Dictionary<string, object> ParseJson(JToken json)
  {
    return ConvertTokenToDictionary(json);
  }

  private static Dictionary<string, object> ConvertTokenToDictionary(JToken token)
  {
    switch (token.Type)
    {
      case JTokenType.Object:
        var dict = new Dictionary<string, object>();
        foreach (JProperty prop in ((JObject)token).Properties())
        {
          dict[prop.Name] = ConvertToken(prop.Value);
        }
        return dict;
      case JTokenType.Array:
        return new Dictionary<string, object> { { "_array", ConvertToken(token) } };
      default:
        return new Dictionary<string, object> { { "_value", ConvertToken(token) } };
    }
  }

  private static object ConvertToken(JToken token)
  {
    switch (token.Type)
    {
      case JTokenType.Object:
        return ConvertTokenToDictionary(token);
      case JTokenType.Array:
        var list = new List<object>();
        foreach (var element in (JArray)token)
        {
          list.Add(ConvertToken(element));
        }
        return list;
      case JTokenType.Integer:
        return token.ToObject<long>();
      case JTokenType.Float:
        return token.ToObject<double>();
      case JTokenType.Boolean:
        return token.ToObject<bool>();
      case JTokenType.Null:
        return null;
      default:
        return token.ToString();
    }
  }

  /// <summary>
  /// Each segment is a key or a list index, so "items.0.name" on {"items":[{"name":"a"}]} returns
  /// "a". Null comes back for a null root, an empty path, a missing key, or a non-numeric or
  /// out-of-range index.
  /// </summary>
  public static object GetValue(Dictionary<string, object> root, string path)
  {
    if (root == null || string.IsNullOrEmpty(path))
    {
      return null;
    }
    object current = root;
    string[] segments = path.Split('.');
    foreach (var segment in segments)
    {
      if (current is Dictionary<string, object> currentDict)
      {
        if (currentDict.TryGetValue(segment, out var next))
        {
          current = next;
        }
        else if (currentDict.TryGetValue("_array", out var arrayVal) && int.TryParse(segment, out int index))
        {
          if (arrayVal is List<object> list && index >= 0 && index < list.Count)
          {
            current = list[index];
          }
          else
          {
            return null;
          }
        }
        else
        {
          return null;
        }
      }
      else if (current is List<object> currentList && int.TryParse(segment, out int index2))
      {
        if (index2 >= 0 && index2 < currentList.Count)
        {
          current = currentList[index2];
        }
        else
        {
          return null;
        }
      }
      else
      {
        return null;
      }
    }
    // An end value that is a dictionary with a "_value" key is unwrapped, and this also applies to
    // an object that has a real "_value" property.
    if (current is Dictionary<string, object> finalDict && finalDict.ContainsKey("_value"))
    {
      return finalDict["_value"];
    }
    return current;
  }
}
