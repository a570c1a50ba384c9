// Stand-in for the game's AWS Lambda back end (the real functions are not available here).
// Each function reads the client's JSON payload and answers from state kept as JSON files in the server
// data folder (path): accounts.json, grids.json, frenemies.json, mail/, *.log, supply_packs.json, trivia_questions.json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ThirdParty.Json.LitJson;

namespace GameServer
{
	public static partial class Backend
	{
		static string _path;
		// Server data folder: set here, else env GAME_SERVER_DATA, else the player's data folder + "_server".
		public static string path
		{
			get { return _path ?? (Environment.GetEnvironmentVariable("GAME_SERVER_DATA") is { Length: > 0 } p ? p : UnityEngine.Engine.DataPath + "_server"); }
			set { _path = value; }
		}

		static readonly Dictionary<string, Func<JsonData, string>> functions = new Dictionary<string, Func<JsonData, string>>
		{
			{ "checkVersionNumber", CheckVersionNumber }, { "createAccount", CreateAccount }, { "developerAuth", DeveloperAuth },
			{ "updatePlayerInfo", UpdatePlayerInfo }, { "changePassword", ChangePassword }, { "resetPassword", ResetPassword },
			{ "syncGrid", SyncGrid }, { "getPotentialSimulationGridList", GetPotentialSimulationGridList }, { "getSimulationGrid", GetSimulationGrid },
			{ "frenemyRequest", FrenemyRequest }, { "acceptFrenemyRequest", AcceptFrenemyRequest }, { "claimNewFrenemyReward", ClaimNewFrenemyReward },
			{ "getFrenemies", GetFrenemies }, { "getFrenemyDetail", GetFrenemyDetail }, { "checkGridStatus", CheckGridStatus },
			{ "getSupplyPackTypes", p => DataFile("supply_packs.json").ToJson() }, { "getTriviaQuestion", GetTriviaQuestion },
			{ "errorRecorder", p => Record("errors.log", p) }, { "bugReporter", p => Record("bugs.log", p) }, { "testLambdaToSNS", p => Record("sns.log", p) },
		};

		// Runs a function on its payload and returns the reply text. Throws for an unknown function or a failed call.
		public static string Invoke(string functionName, string payload)
		{
			if (functionName == null || !functions.TryGetValue(functionName, out var f)) throw new KeyNotFoundException("Function not found: " + functionName);
			lock (functions) return f(JsonMapper.ToObject(string.IsNullOrEmpty(payload) ? "{}" : payload));
		}

		static string FilePath(string name)
		{
			string f = Path.Combine(path, name);
			Directory.CreateDirectory(Path.GetDirectoryName(f));
			return f;
		}
		static JsonData Load(string name) { string f = FilePath(name); return File.Exists(f) ? JsonMapper.ToObject(File.ReadAllText(f)) : Obj(); }
		static void Save(string name, JsonData data) { File.WriteAllText(FilePath(name), data.ToJson()); }
		static JsonData Obj() { return JsonMapper.ToObject("{}"); }
		static JsonData Parse(string json) { return JsonMapper.ToObject(json); }
		static IEnumerable<string> Keys(JsonData o) { return ((IDictionary)o).Keys.Cast<string>().ToList(); }
		static string Str(JsonData o, string key) { return o[key] == null ? "" : o[key].ToString(); }
		static bool Bool(JsonData o, string key) { return o[key] != null && o[key].ToString().ToLowerInvariant() == "true"; }
		static int Int(JsonData o, string key)
		{
			JsonData v = o[key];
			if (v == null) return 0;
			if (v.IsInt) return (int)v;
			if (v.IsLong) return (int)(long)v;
			if (v.IsDouble) return (int)(double)v;
			int.TryParse(v.ToString(), out int i);
			return i;
		}
		static int Now { get { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }
		static string Error(string message) { var e = Obj(); e["errorMessage"] = message; return e.ToJson(); }

		static string Record(string log, JsonData payload)
		{
			File.AppendAllText(FilePath(log), DateTime.UtcNow.ToString("O") + " " + payload.ToJson() + "\n");
			return "{}";
		}

		// A data file in the server data folder, first copied there from the defaults shipped in this assembly.
		static JsonData DataFile(string name)
		{
			string f = FilePath(name);
			if (!File.Exists(f))
				using (var s = typeof(Backend).Assembly.GetManifestResourceStream("GameServer." + name))
				using (var r = new StreamReader(s)) File.WriteAllText(f, r.ReadToEnd());
			return Parse(File.ReadAllText(f));
		}

		// "true" when the client's version is at least env GAME_SERVER_VERSION (unset: the client is current).
		static string CheckVersionNumber(JsonData p)
		{
			string current = Environment.GetEnvironmentVariable("GAME_SERVER_VERSION"), client = Str(p, "version");
			if (string.IsNullOrEmpty(current)) return "true";
			bool ok = Version.TryParse(client, out var c) && Version.TryParse(current, out var s) ? c >= s : client == current;
			return ok ? "true" : "false";
		}

		// Records the answer to the last question, then (if asked) sends the question after it.
		static string GetTriviaQuestion(JsonData p)
		{
			string last = Str(p, "lastQuestionId");
			if (last != "") Record("trivia_answers.log", p);
			if (!Bool(p, "getNewQuestion")) return "{}";
			JsonData questions = DataFile("trivia_questions.json");
			if (questions.Count == 0) return Error("noQuestions");
			int at = 0;
			for (int i = 0; i < questions.Count; i++) if (Str(questions[i], "id") == last) at = i + 1;
			return questions[at % questions.Count].ToJson();
		}
	}
}
