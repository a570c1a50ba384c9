// Stand-in for the game's grid Lambda functions (back end not available here): grids.json keyed by user_id
// (hashId + map), each the grid JSON the client sent. under_attack is 1 while an attacker reviews the grid and
// 2 while it is attacked, from under_attack_date (epoch s) for ReviewSeconds / AttackSeconds; under_attack_by
// (kept on the server only) names the attacker's grid.
using System.Collections;
using System.Linq;
using ThirdParty.Json.LitJson;

namespace GameServer
{
	public static partial class Backend
	{
		const string Grids = "grids.json";
		public static int ReviewSeconds = 300, AttackSeconds = 600;

		// The active mark (1 review, 2 attack) or 0 once it has expired.
		static int Mark(JsonData g)
		{
			int mark = Int(g, "under_attack");
			if (mark != 1 && mark != 2) return 0;
			return Now - Int(g, "under_attack_date") < (mark == 1 ? ReviewSeconds : AttackSeconds) ? mark : 0;
		}

		static bool Cloaked(JsonData g)
		{
			return Int(g, "epoc_time") > Now || (System.DateTime.TryParse(Str(g, "cloaked_until"), null, System.Globalization.DateTimeStyles.AdjustToUniversal, out var until) && until > System.DateTime.UtcNow);
		}

		static void SetMark(JsonData g, int mark, string by)
		{
			g["under_attack"] = mark;
			g["under_attack_date"] = Now;
			g["under_attack_by"] = by;
		}

		// The grid as the client reads it: without the server's own key.
		static string Reply(JsonData g)
		{
			JsonData copy = Parse(g.ToJson());
			((IDictionary)copy).Remove("under_attack_by");
			return copy.ToJson();
		}

		// Player grid: get ("justGet") or save; defending grid ("isSimulationGrid"): saved after a battle, clearing its mark.
		static string SyncGrid(JsonData p)
		{
			JsonData grids = Load(Grids);
			string id = Str(p, "user_id");
			bool sim = Bool(p, "isSimulationGrid");
			JsonData old = grids[id];
			if (id == "") return Error("user_id required");
			if (old == null && (sim || Bool(p, "justGet"))) return Error("noGridFound");
			if (!sim && old != null && Mark(old) != 0) return Error("underAttack" + Mark(old));
			if (Bool(p, "justGet")) return Reply(old);
			JsonData g = Parse(p.ToJson());
			((IDictionary)g).Remove("isSimulationGrid");
			SetMark(g, 0, "");
			g["under_attack_date"] = old == null ? 0 : Int(old, "under_attack_date");
			grids[id] = g;
			Save(Grids, grids);
			return Reply(g);
		}

		// Other players' grids of the map that can be attacked now (not cloaked, not marked), longest waiting first.
		static string GetPotentialSimulationGridList(JsonData p)
		{
			JsonData grids = Load(Grids);
			string map = Str(p, "map"), own = Str(p, "user_id");
			var ids = Keys(grids).Select(k => grids[k])
				.Where(g => Str(g, "map") == map && Str(g, "user_id") != own && Mark(g) == 0 && !Cloaked(g))
				.OrderBy(g => Int(g, "epoc_time")).Take(20).Select(g => Str(g, "user_id")).ToList();
			return JsonMapper.ToJson(ids);
		}

		// Releases notUnderAttack (if this attacker holds it), then marks underReview or underAttack and returns that grid.
		static string GetSimulationGrid(JsonData p)
		{
			JsonData grids = Load(Grids);
			string by = Str(p, "simulatingUserId"), release = Str(p, "notUnderAttack"), review = Str(p, "underReview"), attack = Str(p, "underAttack");
			if (release != "" && grids[release] != null && Str(grids[release], "under_attack_by") == by) SetMark(grids[release], 0, "");
			string id = attack != "" ? attack : review;
			string reply = "{}";
			if (id != "")
			{
				JsonData g = grids[id];
				if (g == null) reply = Error("noGridFound");
				else if (Mark(g) != 0 && Str(g, "under_attack_by") != by) reply = Error("underAttack" + Mark(g));
				else if (attack == "" && Cloaked(g)) reply = Error("cloaked");
				else
				{
					SetMark(g, attack != "" ? 2 : 1, by);
					reply = Reply(g);
				}
			}
			Save(Grids, grids);
			return reply;
		}
	}
}
