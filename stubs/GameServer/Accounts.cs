// Stand-in for the game's account Lambda functions (back end not available here): accounts.json keyed by
// lower-case email, each {email, loginHash, deviceId, created, last_active, playerInfo, resetCode, tempPassword}.
// A login takes the device lock; calls from another device are answered "device-mismatch".
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ThirdParty.Json.LitJson;

namespace GameServer
{
	public static partial class Backend
	{
		const string Accounts = "accounts.json";

		static string Key(string email) { return (email ?? "").Trim().ToLowerInvariant(); }

		// The caller's account if email, password hash and (when asked) device match; otherwise error is set.
		static JsonData Auth(JsonData accounts, JsonData p, out string error, bool checkDevice = true)
		{
			JsonData a = accounts[Key(Str(p, "loginEmail"))];
			error = null;
			if (a == null || Str(a, "loginHash") != Str(p, "loginHash")) error = "Invalid email or password";
			else if (checkDevice && Str(a, "deviceId") != Str(p, "deviceId")) error = "device-mismatch";
			return a;
		}

		static string NewCode(int length)
		{
			const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
			return new string(Enumerable.Range(0, length).Select(i => chars[Random.Shared.Next(chars.Length)]).ToArray());
		}

		// Fails (an exception, which the client gets as an error payload) for a bad or already registered email.
		static string CreateAccount(JsonData p)
		{
			JsonData accounts = Load(Accounts);
			string email = Str(p, "loginEmail").Trim(), key = Key(email);
			if (!Regex.IsMatch(key, @"^[^@\s]+@[^@\s]+$")) throw new ArgumentException("Invalid email address: " + email);
			if (accounts[key] != null) throw new InvalidOperationException("Email address already registered: " + email);
			if (Str(p, "loginHash") == "") throw new ArgumentException("Password required");
			JsonData a = Obj();
			a["email"] = email;
			a["loginHash"] = Str(p, "loginHash");
			a["deviceId"] = Str(p, "deviceId");
			a["created"] = a["last_active"] = Now;
			a["playerInfo"] = a["resetCode"] = a["tempPassword"] = "";
			accounts[key] = a;
			Save(Accounts, accounts);
			return "{}";
		}

		// Manual login {loginEmail, loginHash, code, deviceId} or automatic login (the whole player data + deviceId).
		static string DeveloperAuth(JsonData p)
		{
			JsonData accounts = Load(Accounts), reply = Obj();
			JsonData a = accounts[Key(Str(p, "loginEmail"))];
			bool manual = p["code"] != null;
			string code = Str(p, "code");
			if (a == null) return Error("Invalid email or password");
			if (manual && code != "")
			{
				if (Str(a, "resetCode") == "" || code.ToUpperInvariant() != Str(a, "resetCode")) return Error("Invalid reset code");
				a["resetCode"] = "";
				a["tempPassword"] = NewCode(32);
				reply["justResetPassword"] = true;
				reply["tempPassword"] = Str(a, "tempPassword");
			}
			else if (Str(a, "loginHash") != Str(p, "loginHash")) return Error("Invalid email or password");
			else if (!manual && Str(a, "deviceId") != Str(p, "deviceId")) return Error("device-mismatch");
			a["deviceId"] = Str(p, "deviceId");
			a["last_active"] = Now;
			if (!manual) a["playerInfo"] = p.ToJson();
			string stored = Str(a, "playerInfo");
			JsonData info = stored == "" ? Obj() : Parse(stored);
			info["loginEmail"] = Str(a, "email");
			info["loginHash"] = Str(a, "loginHash");
			reply["hasPlayerInfo"] = stored != "";
			reply["playerInfo"] = info.ToJson();
			Save(Accounts, accounts);
			return reply.ToJson();
		}

		static string UpdatePlayerInfo(JsonData p)
		{
			JsonData accounts = Load(Accounts), a = Auth(accounts, p, out string error);
			if (error != null) return Error(error);
			a["playerInfo"] = p.ToJson();
			a["last_active"] = Now;
			Save(Accounts, accounts);
			return "{}";
		}

		// The old hash may be the current password's or the temporary one a reset-code login handed out.
		static string ChangePassword(JsonData p)
		{
			JsonData accounts = Load(Accounts), a = accounts[Key(Str(p, "loginEmail"))];
			string old = Str(p, "loginHashOld"), hash = Str(p, "loginHashNew");
			if (a == null) return Error("Invalid email or password");
			if (Str(a, "deviceId") != Str(p, "deviceId")) return Error("device-mismatch");
			if (old != Str(a, "loginHash") && (Str(a, "tempPassword") == "" || old != Str(a, "tempPassword"))) return Error("Current password is incorrect");
			if (hash == "") return Error("New password required");
			a["loginHash"] = hash;
			a["tempPassword"] = "";
			if (Str(a, "playerInfo") != "")
			{
				JsonData info = Parse(Str(a, "playerInfo"));
				info["loginHash"] = hash;
				a["playerInfo"] = info.ToJson();
			}
			Save(Accounts, accounts);
			return "{}";
		}

		// Issues a reset code; the e-mail it would send is written to mail/<email>.txt. Fails for an unknown email.
		static string ResetPassword(JsonData p)
		{
			JsonData accounts = Load(Accounts);
			string email = Str(p, "loginEmail").Trim();
			JsonData a = accounts[Key(email)];
			if (a == null) throw new InvalidOperationException("No account for " + email);
			a["resetCode"] = NewCode(6);
			Save(Accounts, accounts);
			File.WriteAllText(FilePath("mail/" + Regex.Replace(Key(email), @"[^a-z0-9@._-]", "_") + ".txt"),
				"To: " + Str(a, "email") + "\nSubject: Password reset\n\nA password reset was requested from " + Str(p, "deviceName") + " (" + Str(p, "deviceModel") + ", " + Str(p, "deviceType") + ").\n" +
				"Log in with the password GRID" + Str(a, "resetCode") + " and then choose a new password.\n");
			return "{}";
		}
	}
}
