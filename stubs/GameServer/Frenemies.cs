// Stand-in for the game's frenemy Lambda functions (back end not available here): frenemies.json keyed
// "<from>|<to>" (lower-case emails), each {from, to, date_requested, date_accepted, reward_from, reward_to,
// claimed_from, claimed_to}. Accepting pays each side FrenemyReward SPARQs, or the requester FirstFrenemyReward
// when it becomes the accepting player's first frenemy.
using System;
using System.Linq;
using ThirdParty.Json.LitJson;

namespace GameServer
{
	public static partial class Backend
	{
		const string Frenemies = "frenemies.json";
		public static int FrenemyReward = 25, FirstFrenemyReward = 250 * 4;

		static JsonData Link(JsonData links, string a, string b) { return links[a + "|" + b] ?? links[b + "|" + a]; }
		static string Side(JsonData link, string me) { return Str(link, "from") == me ? "from" : "to"; }

		// The caller's key for the calls whose client reads only errorMessage: a failure is an exception (an error payload).
		static string Caller(JsonData accounts, JsonData p)
		{
			Auth(accounts, p, out string error);
			if (error != null) throw new UnauthorizedAccessException(error);
			return Key(Str(p, "loginEmail"));
		}

		static string FrenemyRequest(JsonData p)
		{
			JsonData accounts = Load(Accounts), links = Load(Frenemies);
			string me = Caller(accounts, p), other = Key(Str(p, "potentialFrenemyEmail"));
			if (accounts[other] == null || other == me) throw new ArgumentException("No other player with the email " + other);
			if (Link(links, me, other) != null) throw new InvalidOperationException("Already frenemies or requested: " + other);
			JsonData l = Obj();
			l["from"] = me;
			l["to"] = other;
			l["date_requested"] = Now;
			l["date_accepted"] = 0;
			links[me + "|" + other] = l;
			Save(Frenemies, links);
			return "{}";
		}

		static string AcceptFrenemyRequest(JsonData p)
		{
			JsonData accounts = Load(Accounts), links = Load(Frenemies);
			string me = Caller(accounts, p), other = Key(Str(p, "potentialFrenemyEmail"));
			JsonData l = links[other + "|" + me];
			if (l == null || Int(l, "date_accepted") > 0) throw new InvalidOperationException("No pending request from " + other);
			bool first = !Keys(links).Any(k => Int(links[k], "date_accepted") > 0 && (Str(links[k], "from") == me || Str(links[k], "to") == me));
			l["date_accepted"] = Now;
			l["reward_from"] = first ? FirstFrenemyReward : FrenemyReward;
			l["reward_to"] = FrenemyReward;
			l["claimed_from"] = false;
			l["claimed_to"] = false;
			Save(Frenemies, links);
			return "{}";
		}

		static string ClaimNewFrenemyReward(JsonData p)
		{
			JsonData accounts = Load(Accounts), links = Load(Frenemies);
			JsonData a = Auth(accounts, p, out string error);
			if (error != null) return Error(error);
			string me = Key(Str(p, "loginEmail"));
			JsonData l = Link(links, me, Key(Str(p, "potentialFrenemyEmail")));
			if (l == null || Int(l, "date_accepted") == 0) return Error("notFrenemies");
			string side = Side(l, me);
			if (Bool(l, "claimed_" + side)) return Error("alreadyClaimed");
			l["claimed_" + side] = true;
			Save(Frenemies, links);
			JsonData reply = Obj();
			reply["sparqs"] = Int(l, "reward_" + side);
			return reply.ToJson();
		}

		// Accepted frenemies and requests made to the caller (the caller's own pending requests are not listed).
		static string GetFrenemies(JsonData p)
		{
			JsonData accounts = Load(Accounts), links = Load(Frenemies), list = new JsonData();
			Auth(accounts, p, out string error);
			if (error != null) return Error(error);
			string me = Key(Str(p, "loginEmail"));
			list.SetJsonType(JsonType.Array);
			foreach (string k in Keys(links))
			{
				JsonData l = links[k];
				bool accepted = Int(l, "date_accepted") > 0;
				if (!accepted && Str(l, "to") != me || Str(l, "from") != me && Str(l, "to") != me) continue;
				string side = Side(l, me), other = side == "from" ? Str(l, "to") : Str(l, "from");
				JsonData f = Obj();
				f["email"] = accounts[other] == null ? other : Str(accounts[other], "email");
				f["date_accepted"] = Int(l, "date_accepted");
				f["date_requested"] = Int(l, "date_requested");
				f["sparq_amount"] = accepted ? Int(l, "reward_" + side) : FrenemyReward;
				f["isNewFriend"] = accepted && !Bool(l, "claimed_" + side);
				f["isPotentialFriend"] = !accepted;
				list.Add(f);
			}
			return list.ToJson();
		}

		// A frenemy's (or requester's) alias and last activity from their account.
		static string GetFrenemyDetail(JsonData p)
		{
			JsonData accounts = Load(Accounts), links = Load(Frenemies);
			Auth(accounts, p, out string error);
			if (error != null) return Error(error);
			string other = Key(Str(p, "frenemyEmail"));
			if (Link(links, Key(Str(p, "loginEmail")), other) == null || accounts[other] == null) return Error("notFrenemies");
			string info = Str(accounts[other], "playerInfo");
			JsonData reply = Obj();
			reply["alias"] = info == "" ? "" : Str(Parse(info), "alias");
			reply["last_active"] = Int(accounts[other], "last_active");
			return reply.ToJson();
		}

		// State of a frenemy's grid on a map: "nogrid" when they have none.
		static string CheckGridStatus(JsonData p)
		{
			JsonData accounts = Load(Accounts), links = Load(Frenemies), grids = Load(Grids);
			Auth(accounts, p, out string error);
			if (error != null) return Error(error);
			string other = Key(Str(p, "frenemyEmail"));
			JsonData l = Link(links, Key(Str(p, "loginEmail")), other);
			if (l == null || Int(l, "date_accepted") == 0 || accounts[other] == null) return Error("notFrenemies");
			string info = Str(accounts[other], "playerInfo");
			JsonData g = info == "" ? null : grids[Str(Parse(info), "hashId") + Str(p, "map")];
			if (g == null) return Error("nogrid");
			JsonData reply = Obj();
			foreach (string k in new[] { "user_id", "user_name", "map", "epoc_time", "cloaked_until", "timestamp" }) reply[k] = g[k];
			reply["under_attack"] = Mark(g);
			reply["under_attack_date"] = Int(g, "under_attack_date");
			reply["structures"] = g["structures"] == null ? 0 : g["structures"].Count;
			return reply.ToJson();
		}
	}
}
