using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;

namespace System.Json
{
	/// <summary>
	/// Reflection-based JSON serialization of [Serializable] types. Each field becomes a key, in
	/// the order FormatterServices reports the members.
	/// </summary>
	public sealed class JsonFormatter
	{	
		/// <summary>
		/// takes an Object and Stream and serialize the Object in json format and writes the Json string to specified Stream 
		/// </summary>
		/// <param name="obj">is an object to serialize</param>
		/// <param name="stream">is a Stream to write json string</param>
		public static void Serialize(object obj,Stream stream)
		{
			if(obj == null) // if there is null object exception 
			{
				throw new Exception("Null object can not be serialized");
			}
			else if(!obj.GetType().IsSerializable) // if class object is not a serializable exception
			{
				throw new Exception("Class object is not a serializable");
			}
			// convert the object to JsonObject 
			JsonObject jsObj = serialize(obj) as JsonObject;
			
			// convert the JsonObject to string and write it to the Stream as UTF-8
			byte[] buffer = Encoding.UTF8.GetBytes(jsObj.ToString());
			stream.Write(buffer,0,buffer.Length);
			
			// The stream is rewound so it can be read right away; a non-seekable stream throws
			// here.
			stream.Position = 0;
		}
		
		private static object serialize(object obj) // serialize a class(object)
		{
			MemberInfo[] info = FormatterServices.GetSerializableMembers(obj.GetType()); // get all serializable fields of a class
			object[] data = FormatterServices.GetObjectData(obj,info);			// store the value of those members in a object array
			
			JsonObject jso = new JsonObject();
			
			int j = 0;															
			
			foreach(object o in data) // iterate over the object array of serializable fields
			{ 
				// Arrays are checked before value types, and null fields are stored as null
				// values.
				if(o != null && o is Array)
				{
					jso.Add(new JsonElement(){Key=info[j++].Name,Value = serializeArray(o)});
				}
				else
				{						// check if the field is a value (int, short, double, char, decimal, enum,...)
					if(o == null 	   // meaning we may add it as it is
							|| o.GetType().IsPrimitive || o is decimal || o is Enum)
					{
						jso.Add(new JsonElement(){Key = info[j++].Name,Value= o});
					}
					else					// else if it is a complex field (a complex object or a struct such as DateTime),
					{						// then call yourself with that object.
						jso.Add(new JsonElement(){Key = info[j++].Name,Value= serialize(o)});
					}
				}
			}
			// The field index j advances once per data item, because GetObjectData returns the
			// values in the order of info.
			return (info.Length==0?obj:jso); // an object without serializable fields is returned as it is
		}
		// this method serializes an array 
		private static JsonArray serializeArray(object obj) 
		{
			JsonArray ret = new JsonArray();
			Array temp = (Array)obj;
			for(int i = 0; i < temp.Length;i++)
			{
				if(temp.GetValue(i) == null || temp.GetValue(i).GetType().IsPrimitive || temp.GetValue(i) is decimal || temp.GetValue(i) is Enum)
				{
					ret.Add(temp.GetValue(i));
				}
				else if(temp.GetValue(i) is Array)
				{
					ret.Add(serializeArray(temp.GetValue(i)));
				}
				else
				{
					ret.Add(serialize(temp.GetValue(i)));
				}
			}
			return ret;
		}
		
		/// <summary>
		/// represents an object and  Stream to read a json string to deserialiaze to an instance of type
		/// </summary>
		/// <param name="type">contains the type to be an instance of</param>
		/// <param name="stream">represents a stream to read the json string from</param>
		/// <returns>Deserialized Object</returns>
		public static object Deserialize(Type type,Stream stream)
		{
			// The rest of the stream is read from its current position to its end, as the
			// UTF-8 text that Serialize writes.
			if(!type.IsSerializable)	// check if the passed type is not a serializable 
			{
				throw new Exception("Class object is not a serializable");
			}
			
			// read from the stream 
			byte[] bytes = new byte[stream.Length - stream.Position];
			stream.ReadExactly(bytes,0,bytes.Length);
			string str = Encoding.UTF8.GetString(bytes);
			
			// convert the string to JsonObject 
			JsonObject jso = JsonObject.Parse(str);
			
			// deserialize the JsonObject
			return deserialize(jso,type);
		}
		
		private static object deserialize(object js, Type to) // deserialize a JsonObject (js) to an Object of type to (to)
		{
			if(js is JsonObject)
			{
				//	to deserialize a class we get all serializable members....
				MemberInfo[] info = FormatterServices.GetSerializableMembers(to);
				//	...then put them into an object array...
				object[] memberValues = FormatterServices.GetObjectData(FormatterServices.GetSafeUninitializedObject(to),info);
				int i = 0;			//	...then assign a value to the object in the array depending on the type...
				foreach(JsonElement jse in (JsonObject)js) //	...and finally populate a new object of the type with those values
				{
					// JSON keys must appear in the same order as the type's serializable members;
					// a key that is out of order throws. Fewer keys than members leaves the
					// remaining fields at their default values.
					if(jse.Key != info[i].Name)//	the json keys must match the members of the class
					{
						throw new Exception("Class doesn't much Json format");
					}
					// this is to get the type of field rather than the type of property
					
					object member = memberValues[i];
					// info[i] is the field itself; a base class's private field has a name such as
					// "Base+field" that GetField would not find
					FieldInfo field = (FieldInfo)info[i];
					Type t = field.FieldType;
					if(jse.Value == null)
					{
						memberValues[i] = null;
					}
					else if(member is short)
					{
						memberValues[i] = Convert.ToInt16(jse.Value);
					}
					else if(member is ushort)
					{
						memberValues[i] = Convert.ToUInt16(jse.Value);
					}
					else if(member is int)
					{
						memberValues[i] = Convert.ToInt32(jse.Value);
					}
					else if(member is uint)
					{
						memberValues[i] = Convert.ToUInt32(jse.Value);
					}
					else if(member is long)
					{
						memberValues[i] = Convert.ToInt64(jse.Value);
					}
					else if(member is ulong)
					{
						memberValues[i] = Convert.ToUInt64(jse.Value);
					}
					else if(member is float)
					{
						memberValues[i] = Convert.ToSingle(jse.Value);
					}
					else if(member is double)
					{
						memberValues[i] = Convert.ToDouble(jse.Value);
					}
					else if(member is decimal)
					{
						memberValues[i] = Convert.ToDecimal(jse.Value);
					}
					else if(member is byte)
					{
						memberValues[i] = Convert.ToByte(jse.Value);
					}
					else if(member is sbyte)
					{
						memberValues[i] = Convert.ToSByte(jse.Value);
					}
					else if(member is char)
					{
						memberValues[i] = Convert.ToChar(jse.Value);
					}
					else if(member is bool)
					{
						memberValues[i] = Convert.ToBoolean(jse.Value);
					}
					else if(t.IsEnum)
					{
						memberValues[i] = Enum.Parse(t,jse.Value.ToString());
					}
					else if(t.IsArray)
					{
						memberValues[i] = deserializeArray(jse.Value,t);
					}
					else
					{
						memberValues[i] = deserialize(jse.Value,t);
						
					}
					i++;
				}
				
				return FormatterServices.PopulateObjectMembers(FormatterServices.GetSafeUninitializedObject(to),info,memberValues);

			}
			// Anything that is not a JsonObject is returned unchanged; for primitive array
			// elements, the ChangeType calls in deserializeArray then do the conversion.
			return js;
		}
		
		// deserialize an array 
		private static object deserializeArray(object obj, Type to)
		{										// "to" here is the array type...
			// The element type name comes from removing a trailing "[]". For example,
			// "System.Int32[]" becomes "System.Int32".
			string toType = (to.FullName.Contains("[]") ? to.FullName.Remove(to.FullName.Length-2) : to.FullName); // this is for the element type name
			Type elementType = Type.GetType(toType);									
			// Type.GetType may return null for custom-made types, or <T>-typed objects
			if(elementType == null)     // in this case we take AssemblyQualifiedName of to and convert it
			{
				// When the short name does not resolve, the same "[]" is removed from the first
				// part of the assembly-qualified name, and the assembly parts are appended back
				// before resolving again.
				string[] parts = to.AssemblyQualifiedName.Split(',');
				toType = parts[0].Trim();
				toType = (toType.Contains("[]") ? toType.Remove(toType.Length-2) : toType); 
				for(int p = 1; p < parts.Length;p++)
				{
					toType += ","+parts[p];
				}
				elementType = Type.GetType(toType);
			}
			JsonArray js = (JsonArray)obj;
			
			Array data = Array.CreateInstance(elementType,js.Count); // create a dynamic array to initialize to the number of elements js contains	
				
			for(int i = 0; i< js.Count;i++)
				{
					if(js[i] is JsonArray)
					{
						data.SetValue(deserializeArray(js[i],elementType),i);
					}
					else if(js[i] is JsonObject)// if the current object in it is a JsonObject
					{							
						if(elementType == typeof(object))
						{
							data.SetValue(js[i],i); // if the array is object[] then no need to deserialize
						}
						else
						{
							data.SetValue(deserialize(js[i],elementType),i);
						}
					}
					else if(elementType.IsEnum)
					{
						data.SetValue(Enum.Parse(elementType,js[i].ToString()),i);
					}
					else
					{
						data.SetValue(Convert.ChangeType(deserialize(js[i],elementType),elementType),i);
					}
				}
			return data;
		}
		
	}
}
