// Stand-in for the AWS Mobile SDK for Unity's DynamoDB client and DataModel context (SDK not available here).
// Each table is a JSON file <GameServer.Backend.path>/dynamodb/<table>.json holding its key schema and its
// items in DynamoDB's attribute-value form; callbacks run on a later frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Amazon.Runtime;
using Amazon.DynamoDBv2.Model;
using Amazon.DynamoDBv2.DataModel;
using ThirdParty.Json.LitJson;
using Item = System.Collections.Generic.Dictionary<string, Amazon.DynamoDBv2.Model.AttributeValue>;

namespace Amazon.DynamoDBv2
{
	public interface IAmazonDynamoDB
	{
		void QueryAsync(QueryRequest request, AmazonServiceCallback<QueryRequest, QueryResponse> callback, AsyncOptions options = null);
	}

	public class AmazonDynamoDBClient : IAmazonDynamoDB
	{
		/// <summary>
		/// Credentials and region are ignored in this stub; the SDK client uses them to sign each
		/// request and send it to that region's service.
		/// </summary>
		public AmazonDynamoDBClient(AWSCredentials credentials, RegionEndpoint region) { }

		public void QueryAsync(QueryRequest request, AmazonServiceCallback<QueryRequest, QueryResponse> callback, AsyncOptions options = null)
		{
			Later.Call(request, callback, options, () =>
			{
				var items = Tables.Query(request);
				// Every match comes back at once with no LastEvaluatedKey, whereas DynamoDB
				// returns at most 1 MB per query call and reports where to resume.
				return new QueryResponse { Items = items, Count = items.Count };
			});
		}
	}

	public class AmazonDynamoDBResult
	{
		public Exception Exception { get; internal set; }
		public object State { get; internal set; }
	}
	public class AmazonDynamoDBResult<T> : AmazonDynamoDBResult
	{
		public T Result { get; internal set; }
	}
	public delegate void AmazonDynamoDBCallback(AmazonDynamoDBResult result);
	public delegate void AmazonDynamoDBCallback<T>(AmazonDynamoDBResult<T> result);

	// Table files and the conversions between attribute values and their stored JSON.
	static class Tables
	{
		static string File(string table)
		{
			if (string.IsNullOrEmpty(table)) throw new AmazonServiceException("ValidationException: TableName is required");
			string dir = Path.Combine(GameServer.Backend.path, "dynamodb");
			Directory.CreateDirectory(dir);
			return Path.Combine(dir, table + ".json");
		}

		internal static JsonData Load(string table)
		{
			string f = File(table);
			if (System.IO.File.Exists(f)) return JsonMapper.ToObject(System.IO.File.ReadAllText(f));
			// A table with no file reads as empty here, while DynamoDB answers a request on a
			// missing table with ResourceNotFoundException.
			return JsonMapper.ToObject("{\"hash\":null,\"range\":null,\"indexes\":{},\"items\":[]}");
		}

		internal static void Save(string table, JsonData t) { System.IO.File.WriteAllText(File(table), t.ToJson()); }

		internal static List<Item> Items(JsonData t)
		{
			var list = new List<Item>();
			for (int i = 0; i < t["items"].Count; i++) list.Add(ToItem(t["items"][i]));
			return list;
		}

		internal static List<Item> Query(QueryRequest r)
		{
			JsonData t = Load(r.TableName);
			var conditions = r.KeyConditions ?? new Dictionary<string, Condition>();
			string range = conditions.FirstOrDefault(c => c.Value.ComparisonOperator.Value != "EQ").Key;
			if (range == null)
			{
				JsonData index = string.IsNullOrEmpty(r.IndexName) ? t : t["indexes"][r.IndexName];
				range = index?["range"]?.ToString();
			}
			// With no key conditions this returns every item in the table, whereas DynamoDB
			// rejects a query that lacks an equality condition on the partition key.
			IEnumerable<Item> items = Items(t).Where(i => conditions.All(c => i.ContainsKey(c.Key) && Matches(i[c.Key], c.Value)));
			if (range != null) items = items.OrderBy(i => i.TryGetValue(range, out var v) ? v : null, Comparer<AttributeValue>.Create(Compare));
			if (!r.ScanIndexForward) items = items.Reverse();
			if (r.Limit > 0) items = items.Take(r.Limit);
			return items.ToList();
		}

		static bool Matches(AttributeValue v, Condition c)
		{
			int cmp = Compare(v, c.AttributeValueList[0]);
			switch (c.ComparisonOperator.Value)
			{
				case "EQ": return cmp == 0;
				case "LT": return cmp < 0;
				case "LE": return cmp <= 0;
				case "GT": return cmp > 0;
				case "GE": return cmp >= 0;
				// Only EQ, LT, LE, GT and GE are accepted here; DynamoDB key conditions also allow
				// BEGINS_WITH and BETWEEN, which this stub rejects.
				default: throw new AmazonServiceException("ValidationException: unsupported key condition " + c.ComparisonOperator.Value);
			}
		}

		internal static int Compare(AttributeValue a, AttributeValue b)
		{
			if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
			if (a.N != null && b.N != null) return decimal.Parse(a.N, CultureInfo.InvariantCulture).CompareTo(decimal.Parse(b.N, CultureInfo.InvariantCulture));
			return string.CompareOrdinal(a.S ?? a.N, b.S ?? b.N);
		}

		internal static JsonData ToJson(Item item)
		{
			var j = new JsonData();
			j.SetJsonType(JsonType.Object);
			foreach (var kv in item) j[kv.Key] = ToJson(kv.Value);
			return j;
		}

		static JsonData ToJson(AttributeValue a)
		{
			var j = new JsonData();
			if (a.S != null) j["S"] = a.S;
			else if (a.N != null) j["N"] = a.N;
			else if (a.IsBOOLSet) j["BOOL"] = a.BOOL;
			else if (a.M != null) j["M"] = ToJson(a.M);
			else if (a.L != null)
			{
				var l = new JsonData();
				l.SetJsonType(JsonType.Array);
				foreach (var x in a.L) l.Add(ToJson(x));
				j["L"] = l;
			}
			else j["NULL"] = true;
			return j;
		}

		internal static Item ToItem(JsonData j)
		{
			var item = new Item();
			foreach (string k in ((IDictionary)j).Keys) item[k] = ToValue(j[k]);
			return item;
		}

		static AttributeValue ToValue(JsonData j)
		{
			var a = new AttributeValue();
			if (j["S"] != null) a.S = (string)j["S"];
			else if (j["N"] != null) a.N = (string)j["N"];
			else if (j["BOOL"] != null) a.BOOL = (bool)j["BOOL"];
			else if (j["M"] != null) a.M = ToItem(j["M"]);
			else if (j["L"] != null) { a.L = new List<AttributeValue>(); for (int i = 0; i < j["L"].Count; i++) a.L.Add(ToValue(j["L"][i])); }
			else a.NULL = true;
			return a;
		}
	}
}

namespace Amazon.DynamoDBv2.Model
{
	public class AttributeValue
	{
		bool? _bool;
		public string S { get; set; }
		public string N { get; set; }
		public bool BOOL { get { return _bool ?? false; } set { _bool = value; } }
		public bool IsBOOLSet { get { return _bool.HasValue; } }
		public List<AttributeValue> L { get; set; }
		public Dictionary<string, AttributeValue> M { get; set; }
		public bool NULL { get; set; }
	}

	public class ComparisonOperator : ConstantClass
	{
		public ComparisonOperator(string value) : base(value) { }
		public static implicit operator ComparisonOperator(string value) { return new ComparisonOperator(value); }
	}

	public class Condition
	{
		public ComparisonOperator ComparisonOperator { get; set; }
		public List<AttributeValue> AttributeValueList { get; set; } = new List<AttributeValue>();
	}

	public class QueryRequest : AmazonWebServiceRequest
	{
		public string TableName { get; set; }
		public string IndexName { get; set; }
		public Dictionary<string, Condition> KeyConditions { get; set; } = new Dictionary<string, Condition>();
		public bool ScanIndexForward { get; set; } = true;
		public int Limit { get; set; }
	}

	public class QueryResponse : AmazonWebServiceResponse
	{
		public List<Dictionary<string, AttributeValue>> Items { get; set; } = new List<Dictionary<string, AttributeValue>>();
		public int Count { get; set; }
	}
}

namespace Amazon.DynamoDBv2.DataModel
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Struct, Inherited = true)]
	public class DynamoDBTableAttribute : Attribute
	{
		public string TableName { get; }
		public DynamoDBTableAttribute(string tableName) { TableName = tableName; }
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class DynamoDBIgnoreAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class DynamoDBPropertyAttribute : Attribute
	{
		public string AttributeName { get; }
		public DynamoDBPropertyAttribute() { }
		public DynamoDBPropertyAttribute(string attributeName) { AttributeName = attributeName; }
	}

	public class DynamoDBHashKeyAttribute : DynamoDBPropertyAttribute { }
	public class DynamoDBRangeKeyAttribute : DynamoDBPropertyAttribute { }

	public class DynamoDBGlobalSecondaryIndexHashKeyAttribute : DynamoDBPropertyAttribute
	{
		public string[] IndexNames { get; }
		public DynamoDBGlobalSecondaryIndexHashKeyAttribute(params string[] indexNames) { IndexNames = indexNames; }
	}

	public class DynamoDBGlobalSecondaryIndexRangeKeyAttribute : DynamoDBPropertyAttribute
	{
		public string[] IndexNames { get; }
		public DynamoDBGlobalSecondaryIndexRangeKeyAttribute(params string[] indexNames) { IndexNames = indexNames; }
	}

	public class DynamoDBContext
	{
		readonly IAmazonDynamoDB client;
		public DynamoDBContext(IAmazonDynamoDB client) { this.client = client; }

		public void SaveAsync<T>(T value, AmazonDynamoDBCallback callback, AsyncOptions asyncOptions = null)
		{
			Later<T>(r => callback?.Invoke(r), asyncOptions, () => { Save(value); return value; });
		}

		public void LoadAsync<T>(object hashKey, AmazonDynamoDBCallback<T> callback, AsyncOptions asyncOptions = null)
		{
			LoadAsync(hashKey, null, callback, asyncOptions);
		}

		public void LoadAsync<T>(object hashKey, object rangeKey, AmazonDynamoDBCallback<T> callback, AsyncOptions asyncOptions = null)
		{
			Later(callback, asyncOptions, () => Load<T>(hashKey, rangeKey));
		}

		static void Later<T>(AmazonDynamoDBCallback<T> callback, AsyncOptions options, Func<T> work)
		{
			UnityEngine.Engine.Post(() =>
			{
				var result = new AmazonDynamoDBResult<T> { State = options?.State };
				try { result.Result = work(); } catch (Exception ex) { result.Exception = ex; }
				callback?.Invoke(result);
			});
		}

		// Key schema of T's table from its DataModel attributes.
		static JsonData Schema(Type t)
		{
			var s = JsonMapper.ToObject("{\"hash\":null,\"range\":null,\"indexes\":{}}");
			foreach (var m in Members(t))
			{
				var a = m.GetCustomAttribute<DynamoDBPropertyAttribute>();
				if (a is DynamoDBHashKeyAttribute) s["hash"] = Name(m);
				else if (a is DynamoDBRangeKeyAttribute) s["range"] = Name(m);
				else if (a is DynamoDBGlobalSecondaryIndexHashKeyAttribute gh) foreach (var i in gh.IndexNames) Index(s, i)["hash"] = Name(m);
				else if (a is DynamoDBGlobalSecondaryIndexRangeKeyAttribute gr) foreach (var i in gr.IndexNames) Index(s, i)["range"] = Name(m);
			}
			if (s["hash"] == null) throw new InvalidOperationException("No hash key defined for type " + t.Name);
			return s;
		}

		static JsonData Index(JsonData s, string name)
		{
			if (s["indexes"][name] == null) s["indexes"][name] = JsonMapper.ToObject("{\"hash\":null,\"range\":null}");
			return s["indexes"][name];
		}

		static string TableName(Type t) { return t.GetCustomAttribute<DynamoDBTableAttribute>(true)?.TableName ?? t.Name; }

		static void Save<T>(T value)
		{
			Type type = value.GetType();
			JsonData schema = Schema(type), table = Tables.Load(TableName(type));
			Dictionary<string, AttributeValue> item = ToItem(value);
			string hash = schema["hash"].ToString(), range = schema["range"]?.ToString();
			if (!item.ContainsKey(hash) || (range != null && !item.ContainsKey(range))) throw new InvalidOperationException("Key attribute missing on " + type.Name);
			var items = new JsonData();
			items.SetJsonType(JsonType.Array);
			foreach (var old in Tables.Items(table))
				if (!SameKey(old, item, hash, range)) items.Add(Tables.ToJson(old));
			items.Add(Tables.ToJson(item));
			schema["items"] = items;
			Tables.Save(TableName(type), schema);
		}

		static T Load<T>(object hashKey, object rangeKey)
		{
			JsonData schema = Schema(typeof(T));
			string hash = schema["hash"].ToString(), range = schema["range"]?.ToString();
			var key = new Dictionary<string, AttributeValue> { [hash] = ToAttr(hashKey) };
			if (range != null) key[range] = ToAttr(rangeKey);
			var found = Tables.Items(Tables.Load(TableName(typeof(T)))).FirstOrDefault(i => SameKey(i, key, hash, range));
			return found == null ? default(T) : (T)FromItem(found, typeof(T));
		}

		static bool SameKey(Dictionary<string, AttributeValue> a, Dictionary<string, AttributeValue> b, string hash, string range)
		{
			return a.ContainsKey(hash) && Tables.Compare(a[hash], b[hash]) == 0 && (range == null || (a.ContainsKey(range) && Tables.Compare(a[range], b[range]) == 0));
		}

		static IEnumerable<MemberInfo> Members(Type t)
		{
			return t.GetMembers(BindingFlags.Public | BindingFlags.Instance)
				.Where(m => (m is PropertyInfo p && p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0) || m is FieldInfo)
				.Where(m => !m.IsDefined(typeof(DynamoDBIgnoreAttribute)));
		}

		static string Name(MemberInfo m) { return m.GetCustomAttribute<DynamoDBPropertyAttribute>()?.AttributeName ?? m.Name; }
		static Type TypeOf(MemberInfo m) { return m is PropertyInfo p ? p.PropertyType : ((FieldInfo)m).FieldType; }

		static Dictionary<string, AttributeValue> ToItem(object o)
		{
			var item = new Dictionary<string, AttributeValue>();
			foreach (var m in Members(o.GetType()))
			{
				var v = ToAttr(m is PropertyInfo p ? p.GetValue(o) : ((FieldInfo)m).GetValue(o));
				if (v != null) item[Name(m)] = v;
			}
			return item;
		}

		static object FromItem(Dictionary<string, AttributeValue> item, Type t)
		{
			object o = Activator.CreateInstance(t);
			foreach (var m in Members(t))
			{
				if (!item.TryGetValue(Name(m), out var a) || a.NULL) continue;
				object v = FromAttr(a, TypeOf(m));
				if (m is PropertyInfo p) p.SetValue(o, v); else ((FieldInfo)m).SetValue(o, v);
			}
			return o;
		}

		// Numbers as invariant N strings, DateTime as ISO-8601 UTC strings, bools as BOOL, lists as L, objects as M.
		static AttributeValue ToAttr(object v)
		{
			switch (v)
			{
				case null: return null;
				case string s: return new AttributeValue { S = s };
				case bool b: return new AttributeValue { BOOL = b };
				case DateTime d: return new AttributeValue { S = d.ToUniversalTime().ToString("O", CultureInfo.InvariantCulture) };
				case IList list: return new AttributeValue { L = list.Cast<object>().Select(ToAttr).Where(a => a != null).ToList() };
				case IConvertible c: return new AttributeValue { N = c.ToString(CultureInfo.InvariantCulture) };
				default: return new AttributeValue { M = ToItem(v) };
			}
		}

		static object FromAttr(AttributeValue a, Type t)
		{
			if (t == typeof(string)) return a.S ?? a.N;
			if (t == typeof(bool)) return a.IsBOOLSet ? a.BOOL : a.N == "1";
			if (t == typeof(DateTime)) return DateTime.Parse(a.S, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
			if (t.IsGenericType && typeof(IList).IsAssignableFrom(t))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (var x in a.L ?? new List<AttributeValue>()) list.Add(FromAttr(x, t.GetGenericArguments()[0]));
				return list;
			}
			if (t.IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(a.N, t, CultureInfo.InvariantCulture);
			return FromItem(a.M ?? new Dictionary<string, AttributeValue>(), t);
		}
	}
}
