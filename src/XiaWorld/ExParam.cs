/*
 * A tagged value holder for command parameters that saves only its kind t and its payload v. Set
 * sorts the value by type: int, float, bool and string are kept as they are, things and commands
 * by their ID, and anything else as a JSON string. Get turns v back into a value, resolving thing
 * and command IDs through their managers and caching the result in the unsaved rv. Values of kind
 * Other must be read with GetOtherValue.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using XiaWorld;
using Newtonsoft.Json;
namespace XiaWorld
{
	//下侠扩展的参数类，可以传任意类型数据。这现在使用的是JSON序列化方式。Set方法传入一个类和本身可自动带上序列化类型。
	//Cmd的参数就是这个
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
	public class ExParam
	{
		public enum ParamType
		{
			NULL,
			INT,
			FLOAT,
			STRING,
			BOOL,
			THING,
			VALUELIST,
			COMMAND,
			//其他任意类型,Get 别这样get好吧。不然rv就不是局部的了。
			Other,
		}
		[JsonProperty]
		ParamType t;
		[JsonProperty]
		object v;
		//不序列化的成员rv，Get输出产品。防止重复查找。
		private object rv;
		public static bool operator ==(ExParam lhs, ExParam rhs)
		{
			// A null right side matches a null left side or one of kind NULL. Otherwise both kind
			// and payload must match, so two THING params with the same ID are equal.
			if (Object.Equals(rhs, null))
			{
				if (Object.Equals(lhs, null) || lhs.t == ParamType.NULL)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			return (lhs.t == rhs.t && Object.Equals(lhs.v, rhs.v));
		}
		public static bool operator !=(ExParam lhs, ExParam rhs)
		{
			return !(lhs == rhs);
		}
		public static ExParam Create(object value)
		{
			ExParam res = new ExParam();
			res.Set(value);
			return res;
		}

		public ExParam Set(object value)
		{
			// Clearing the cache stops Get from returning a thing or command resolved from the
			// previous value.
			rv = null;
			if (value == null)
			{
				t = ParamType.NULL;
				v = null;
				return this;
			}
			System.Type ps = value.GetType();
			Type type = typeof(List<>);
			bool isList = type.IsAssignableFrom(ps);
			if (ps == typeof(int))
			{
				t = ParamType.INT;
			}
			else if (ps == typeof(float))
			{
				t = ParamType.FLOAT;
			}
			else if (ps == typeof(bool))
			{
				t = ParamType.BOOL;
			}
			else if (ps == typeof(string))
			{
				t = ParamType.STRING;
			}
			else if (value is Thing)
			{
				t = ParamType.THING;
				v = (value as Thing).ID;
				return this;
			}
			else if (value is Command)
			{
				t = ParamType.COMMAND;
				v = (value as Command).ID;
				return this;
			}
			else
			{
				t = ParamType.Other;
				v = JsonConvert.SerializeObject(value);
				return this;
			}
			v = value;
			return this;
		}

		public ParamType GetT()
		{
			return t;
		}

		public T Get<T>()
		{
			try
			{
				// A failed cast is logged and gives default(T). For example, Get<int> on a STRING
				// param returns 0.
				return (T)Get();
			}
			catch (Exception ex)
			{
				KLog.Err(ex.ToString());
				return default(T);
			}
		}

		public T GetOtherValue<T>()
		{
			// Parses the stored JSON text into T.
			return JsonConvert.DeserializeObject<T>(v.ToString());
		}

		public object Get()
		{
			// Only THING and COMMAND fill rv, and a null lookup is not cached, so it is tried
			// again on the next call.
			if (rv != null)
			{
				return rv;
			}
			switch (t)
			{
				case ParamType.NULL:
					return null;
				case ParamType.STRING:
				case ParamType.BOOL:
				case ParamType.VALUELIST:
					return v;
				case ParamType.FLOAT:
					// The Convert calls turn payloads back into float and int, since a number read
					// back from JSON into an object field can arrive as another numeric type such
					// as double or long.
					return (float)Convert.ToDouble(v);
				case ParamType.INT:
					return Convert.ToInt32(v);
				case ParamType.THING:
					rv = XiaWorld.ThingMgr.Instance.FindThingByID(Convert.ToInt32(v));
					return rv;
				case ParamType.COMMAND:
					rv = XiaWorld.CommandMgr.Instance.FindCommandByID(Convert.ToInt32(v));
					return rv;
				case ParamType.Other:
					// After the assert, this falls through and returns the raw JSON string.
					GException.G_Assert(false, "Other! use GetOtherValue!");
					break;
			}
			return v;
		}

	}
}
