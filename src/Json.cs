using System;
using System.Collections.Generic;
using System.Globalization;


namespace System.Json
{
	/// <summary>
	/// JSON array as a flat list of items; an item may be a number, bool, char, string, null, a
	/// nested JsonObject or a nested JsonArray.
	/// </summary>
	public sealed class JsonArray : List<object>
	{
		// convert each element to a string
		public override string ToString()
		{
			string ret = "[";
			foreach (object obj in this) {
				if (!(obj is JsonObject) && !(obj is JsonArray)) {
					if (
						obj is short ||
						obj is ushort ||
						obj is int ||
						obj is uint ||
						obj is long ||
						obj is ulong ||
						obj is float ||
						obj is double ||
						obj is decimal ||
						obj is byte ||
						obj is sbyte
					) {
						// A double is written with the "r" format so that it reads back to the
						// same value, and every ',' becomes '.' so that a comma decimal separator
						// in the current culture does not end up in the output.
						ret += (ret == "[" ? "" : ",") + (obj is double ? ((double)obj).ToString("r") : obj).ToString().Replace(',', '.');
					}
					else if (obj == null) {
						// A null item is written as " null" with a leading space, so "[" followed
						// by a null still counts as the start of the array.
						ret += (ret == "[" ? "" : ",") + " null";
					}
					else if(obj is bool) {
						ret += (ret == "[" ? "" : ",") + obj.ToString().ToLower();
					}
					else if(obj is char || obj is string) {
						// Backslashes and double quotes are escaped here; a control character in
						// a string is written out unchanged.
						ret += (ret == "[" ? "" : ",") + "\"" + obj.ToString().Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
					}
					else {
						// Any other item, such as an enum value, is written through its ToString()
						// inside quotes.
						ret += (ret == "[" ? "" : ",") + "\"" + obj + "\"";
					}

				} else {
					ret += (ret == "[" ? "" : ",") + obj;
				}
			}

			ret += "]";
			return ret;
		}
	}
	
	/// <summary>
	/// JSON object as an ordered list of key/value elements; keys are not checked for duplicates,
	/// so the same key can appear more than once.
	/// </summary>
	public sealed class JsonObject : List<JsonElement>
	{
		// returns the JsonElement that have as Key the passed String 
		public JsonElement GetElementByKey(string key)
		{
			foreach(JsonElement jse in this)
			{
				if(jse.Key == key)
				{
					return jse;
				}
			}
			return null;
		}
		/// <summary>
		/// Takes the string of Json and converts it to a list of JsonElements
		/// </summary>
		/// <param name="json">Json string</param>
		/// <returns>JsonObject</returns>
		public static JsonObject Parse(string json)
		{
			// Trim() throws on a null argument; whitespace-only input returns null instead of an
			// empty object. The input must start with '{', since js_bloc drops the first and last
			// brace characters.
			if(json.Trim() != string.Empty )//if json string passed is an empty or whitespace string return null
				return js_parse(js_bloc(json));
			return null;
		}
		
		// main method 
		private static JsonObject js_parse(string inner)
		{
			JsonObject ret = new JsonObject();
			JsonElement jse = new JsonElement();
			string temp = "";
			for(int i = 0; i < inner.Length; i++) // iterate all over the string
			{
				switch(inner[i])
				{
					case '"':
						if(jse.Key == null)			// determine wether temp is a key or a value
						{
							// The first quoted string after a reset is the key. Skipping its
							// length + 1 leaves i on the closing quote, and the loop's i++ then
							// moves past it.
							jse.Key = js_string(inner.Substring(i));		// if jse.Key is null the string is a key
							// The skip uses the raw length between the quotes, so escaped
							// characters still count. For "ab", Length is 2 and i moves from the
							// opening quote to the closing one.
							i += jse.Key.Length + 1;		// override i to avoid redundant reading 
						}
						else
						{
							temp = js_string(inner.Substring(i));		// if key is not null its a value, convert it
							i += temp.Length + 1;								// override index here as well
							jse.Value = temp.Replace("\\\"", "\"").Replace("\\\\", "\\");			// assign it to jsonElement, with \" and \\ turned back into " and \
							ret.Add(jse);										// add it to the list
						}
						break;
					case '{':
						// A nested object with no key in front of it is stored under the key
						// "root".
						if(jse.Key == null) // when a value is a nested json object set its key to root 
						{
							jse.Key = "root";
						}	
						temp = js_bloc(inner.Substring(i));				// entend js_parse to the new bloc 
						i += temp.Length + 1;
						jse.Value = js_parse(temp);
						ret.Add(jse);
						break;
					case '[':							// if element is a jsonArray 
						temp = js_array(inner.Substring(i)); 
						i += temp.Length + 1;
						if(temp.Trim() != string.Empty)
						{
							jse.Value = js_parse_array(temp);	// convert it to a List<object>
						}
						else
						{
							jse.Value = new JsonArray();			// if array is empty add new JsonArray to value
						}
						ret.Add(jse);
						break;
					case ',':							// when ',' is found reset jse 
						jse = new JsonElement();
						break;
					case ':':
						
						// After ':' a bare number, bool or null is tried. js_b2n returns null when
						// the value starts with a quote, '[' or '{', and those cases are then
						// handled by the other branches.
						object val = js_b2n(inner.Substring(i + 1)); 
						
						if(val != null)
						{
							if(val.ToString().Equals("null",StringComparison.OrdinalIgnoreCase))
							{
								jse.Value = null;
							}
							else
							{
								jse.Value = val;
							}
							// The skip uses the parsed value's ToString() length, not the raw text
							// length. Whitespace around the value leaves i somewhere inside the
							// text; the scan then carries on from there.
							i += val.ToString().Length;
							ret.Add(jse);
						}
						break;
				}
					
					
			}
			return ret;
		}
		/// <summary>
		/// convert a string to number
		/// </summary>
		/// <param name="inner">json string</param>
		/// <returns>C# types</returns>
		private static object js_b2n(string inner)
		{
			int p = 0;
			while(true)
			{
				if(inner[p] == '"' || inner[p] == '[' || inner[p] == '{')
				{
					break;
				}
				if(inner[p] == ',' || inner[p] == ']' || inner[p] == '}' || p+1 == inner.Length)
				{
					string temp = inner.Substring(0,(p+1 == inner.Length ? p+1 : p));
					string t = temp.Trim('\r',' ','\n','\t',',','}',']');
					// '.' is replaced by the current culture's decimal separator before parsing,
					// so decimal fractions come out as numbers under any culture.
					t = t.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
					if(t.Equals("null",StringComparison.OrdinalIgnoreCase))
					{
						// The marker string "null" is returned instead of a null reference,
						// because a null result means the value was a string, array or object.
						return "null";
					}
                    sbyte sbyteValue;
                    float floatValue;
                    short shortValue;
                    int intValue;
                    decimal decimalValue;
                    long longValue;
                    double doubleValue;
                    byte byteValue;
                    bool boolValue;
                    ushort ushortValue;
                    uint uintValue;
                    char charValue;
                    ulong ulongValue;

                    if (sbyte.TryParse(t, out sbyteValue) && t == sbyteValue.ToString())
						return sbyteValue;
                    else if (byte.TryParse(t, out byteValue) && t == byteValue.ToString())
						return byteValue;
                    else if (short.TryParse(t, out shortValue) && t == shortValue.ToString())
                        return shortValue;
                    else if (ushort.TryParse(t, out ushortValue) && t == ushortValue.ToString())
                        return ushortValue;
                    else if (int.TryParse(t, out intValue) && t == intValue.ToString())
                        return intValue;
                    else if (uint.TryParse(t, out uintValue) && t == uintValue.ToString())
                        return uintValue;
                    else if (long.TryParse(t, out longValue) && t == longValue.ToString())
                        return longValue;
                    else if (ulong.TryParse(t, out ulongValue) && t == ulongValue.ToString())
                        return ulongValue;
                    else if (double.TryParse(t, out doubleValue) && t == doubleValue.ToString("r"))
                        return doubleValue;
                    else if (float.TryParse(t, out floatValue) && t == floatValue.ToString())
                        return floatValue;
                    else if (decimal.TryParse(t, out decimalValue) && t == decimalValue.ToString())
                        return decimalValue;
                    else if (bool.TryParse(t, out boolValue))
                        return boolValue;
                    else if (char.TryParse(t, out charValue))
                        return charValue;
                    else
						return t;
				}
				p++;
			}
		   // Reached through the break above, when the value is a string, array or object.
		   return null;
		}
		
		/// <summary>
		/// parse a String to a jsonArray
		/// </summary>
		/// <param name="inner">jsonArray string</param>
		/// <returns>JsonArray</returns>
		private static JsonArray js_parse_array(string inner)
		{
			JsonArray ret = new JsonArray();
			string temp = "";
			int currIndex = 0;
			
			 
			// The first item of an array has no leading ',', so it is tried here before the scan
			// starts.
			object obj = js_b2n(inner);
			if(obj != null)
			{
				currIndex += obj.ToString().Length;
				if(obj.ToString().Equals("null",StringComparison.OrdinalIgnoreCase))
				{
					ret.Add(null);
				}
				else
				{
					ret.Add(obj);
				}
			}
			
			// Only a ',' triggers parsing of the next bare value; strings, objects and nested
			// arrays are picked up where they start.
			for(;currIndex < inner.Length;) // iterate over the all string, and find first value
			{
				switch(inner[currIndex])
				{
					case '"':
						temp = js_string(inner.Substring(currIndex));
						currIndex += temp.Length + 1;
						ret.Add(temp.Replace("\\\"", "\"").Replace("\\\\", "\\"));
						break;
					case '{':
						temp = js_bloc(inner.Substring(currIndex));
						currIndex += temp.Length + 1;
						ret.Add(js_parse(temp));
						break;
					case '[':
						temp = js_array(inner.Substring(currIndex));
						currIndex += temp.Length + 1;
						if(temp.Trim() != string.Empty)
						{
							ret.Add(js_parse_array(temp));
						}
						else
						{
							ret.Add(new JsonArray());
						}
						break;
					case ',':
						obj = js_b2n(inner.Substring(currIndex + 1));
						if(obj != null)
						{
							currIndex += obj.ToString().Length;
							if(obj.ToString().Equals("null",StringComparison.OrdinalIgnoreCase))
							{
								ret.Add(null);
							}
							else
							{
								ret.Add(obj);
							}
						}
						break;
					case ':':
						break;
				}
				currIndex ++;
			}
			return ret;
		}
		/// <summary>
		/// Determines if the current element is jsonArray
		/// </summary>
		/// <param name="inner">json string</param>
		/// <returns>jsonArray skeleton</returns>
		private static string js_array(string inner) // pretty straight forward
		{
			int count = 1;
			int i = 1;
			for(; count > 0 && i < inner.Length; i++)
			{
				if(inner[i] == '[')
				{
					count ++;
				}
				else if(inner[i] == ']')
				{
					count --;
				}
				else if(inner[i] == '\\')
				{
					i++;
				}
				else if(inner[i]=='"')
				{
					i += js_string(inner.Substring(i)).Length+1;
				}
				else if(inner[i] == '{')
				{
					i += js_bloc(inner.Substring(i)).Length+1;
				}
			}
			// When the loop ends, i is one past the closing ']', so i - 2 characters lie between
			// the brackets.
			return inner.Substring(1,i - 2);
		}
		/// <summary>
		/// Determines if the current element is a nested JsonObject
		/// </summary>
		/// <param name="inner">Json string</param>
		/// <returns>Nested Json object</returns>
		private static string js_bloc(string inner) // is straight forward since it will remove the first '{' and last '}' 
		{
			int count = 1;
			int i = 1;
			for(; count > 0 && i < inner.Length; i++)
			{
				if(inner[i] == '{')
				{
					count ++;
				}
				else if(inner[i] == '}')
				{
					count --;
				}
				else if(inner[i] == '\\')
				{
					i++;
				}
				else if(inner[i]=='"')
				{
					i += js_string(inner.Substring(i)).Length+1;
				}
			}
			return inner.Substring(1,i-2);
		}
		
		/// <summary>
		/// Determine if the element is a string and assign its boundaries
		/// </summary>
		/// <param name="inner">json string</param>
		/// <returns>the modified string</returns>
		private static string js_string(string inner) // because a string can apper as anything we need to know what to extract
		{
			for(int i =1; i < inner.Length; i++)
			{
				if(inner[i] == '\\')
				{
					i++;
					continue;
				}
				else if(inner[i] == '"')
				{
					return inner.Substring(1,i - 1);
				}
			}
			return "";
		}
		
		public override string ToString()
		{ 
			string ret = "{";
			foreach(JsonElement obj in this) // iterate over the all list and convert every jsonElement to string
			{							//#ToString() method is overriden in jsonElement
				if(ret == "{")
				{
					ret += obj;
				}
				else
				{
					ret += ","+obj;
				}
			}
			ret += "}";
			return ret;	
		}
	}
	
	public sealed class JsonElement
	{
		public JsonElement()
		{
			Key = null;
			Value= null;
		}
		
		
		public string Key{get;set;} // key
		public object Value{get;set;} // <= contents
		
		/// <summary>
		/// Numbers use '.' as the decimal separator and bools are lowercase. Other objects fall
		/// through to their ToString() inside quotes.
		/// </summary>
		public override string ToString()
		{
			if(Value == null)
			{
				return "\""+Key+"\" : null";
			}
			else if((Value is JsonArray) || (Value is JsonObject))
			{
				return "\""+Key+"\" : "+Value;
			}
			else if(Value is short || Value is ushort || Value is int || Value is uint || Value is long || Value is ulong || Value is float || Value is double || Value is decimal || Value is byte || Value is sbyte)
			{
				return "\""+Key+"\" : "+(Value is double ? ((double)Value).ToString("r") : Value).ToString().Replace(',','.');
			}
			else if(Value is bool)
			{
				return "\""+Key+"\" : "+Value.ToString().ToLower();
			}
			else if(Value is char || Value is string)
			{
				return "\""+Key+"\" : \""+Value.ToString().Replace("\\", "\\\\").Replace("\"", "\\\"")+"\"";
			}
			return "\""+Key+"\" : \""+Value+"\"";
		}
	}
}
