/*
 * Shared game constants and helpers: epoch times, time-remaining text, the SPARQ price of
 * missing energy, credits and build time, hand-built JSON key pairs, and dialog text colouring.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Utils {

	public const float STRUCTURE_Y_POSITION = 0.25f;
	public const float DRAG_STRUCTURE_Y_POSITION = 0.5f;
	public const float ENEMY_Y_POSITION = 0.01f;
	// Share of its storage a structure must hold before a tap collects it and the ready icon shows.
	public const float ENERGY_COLLECTION_THRESHOLD = 0.25f;
	public const float ENERGY_PER_COLLECTION_ICONS = 10f;
	public const float CREDITS_PER_COLLECTION_ICONS = 10f;
	// Loot factor per map level the attacked grid is below the attacker's unlocked map.
	public const float PREVIOUS_MAP_SIM_PERCENT = 0.5f;
	public const int HOURS_BETWEEN_AD_VIEWS = 1;
	public const int HOURS_BETWEEN_TRIVIA_TRYS = 1;
	public const int HOURS_BETWEEN_FRENEMY_CODE_SCANS = 24;
	public const int DAYS_BETWEEN_SOLAR_PHOTOS = 1;
	// Energy per minute of cooldown left.
	public const float RECHARGE_TIME_RATIO = 10f;
	public const float CHANGE_GRID_ENERGY_COST = 50f;
	// Energy, credits and build minutes one SPARQ buys.
	public const float ENERGY_SPARQ_RATIO = 100f;
	const float CREDITS_SPARQ_RATIO = 10f;
	const float MINUTES_SPARQ_RATIO = 2f;

	public static List<string> BLUE_WORDS = new List<string> {
		"SPARQs", "SPARQ", "Sparqs", "Sparq", "energy", "Energy", "Clean Air Points", "CAPs", "credits", "Credits",
		"Solar Fields", "Solar Field", "Solar Turret", "Batteries", "Battery", "Connectors", "Connector",
		"Bamboo Fields", "Bamboo Field", "Wind Turbine", "Geothermal Field", "CSP Tower",
		"Builder Bots", "Builder Bot", "SSV Novo", "Novo", "Novi", "Purgo", "Map", "Frenemies", "Frenemy"
	};

	static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public static int GetSecondsSinceEpoch(DateTime date) {
		return (int)(date.ToUniversalTime() - EPOCH).TotalSeconds;
	}

	public static double GetMilliSecondsSinceEpoch(DateTime date) {
		return Math.Floor((date.ToUniversalTime() - EPOCH).TotalMilliseconds);
	}

	public static DateTime GetDateFromEpochTime(int seconds) {
		return EPOCH.AddSeconds(seconds);
	}

	/// <summary>
	/// The two largest units, e.g. "2d 3h", "1h 30m", "5m 10s", "42s". A span below zero reads "0s".
	/// </summary>
	public static string FormatSecondsToTimeRemaining(TimeSpan span) {
		return FormatSecondsToTimeRemaining((long)span.TotalSeconds);
	}

	public static string FormatSecondsToTimeRemaining(long seconds) {
		if (seconds < 0) {
			seconds = 0;
		}
		long d = seconds / 86400, h = seconds / 3600 % 24, m = seconds / 60 % 60, s = seconds % 60;
		if (d > 0) {
			return d + "d " + h + "h";
		}
		if (h > 0) {
			return h + "h " + m + "m";
		}
		if (m > 0) {
			return m + "m " + s + "s";
		}
		return s + "s";
	}

	public static int CalculateSparqCost(float energyShort, int creditShort) {
		return Mathf.CeilToInt(Math.Max(0f, energyShort) / ENERGY_SPARQ_RATIO) + Mathf.CeilToInt(Math.Max(0, creditShort) / CREDITS_SPARQ_RATIO);
	}

	/// <summary>
	/// Adds the price of the build time left until completeDate (UTC) to the two-argument price.
	/// </summary>
	public static int CalculateSparqCost(float energyShort, int creditShort, DateTime completeDate) {
		float minutesLeft = (float)(completeDate.ToUniversalTime() - DateTime.UtcNow).TotalMinutes;
		return CalculateSparqCost(energyShort, creditShort) + Mathf.CeilToInt(Math.Max(0f, minutesLeft) / MINUTES_SPARQ_RATIO);
	}

	/// <summary>
	/// A "key":value JSON fragment followed by a comma (the two-argument forms always add it).
	/// Strings are quoted and escaped (null gives null), whole numbers are written as integers,
	/// dates in round-trip "O" form.
	/// </summary>
	public static string PropToJsonKeyPair(string key, string value) {
		return PropToJsonKeyPair(key, value, true, true);
	}

	public static string PropToJsonKeyPair(string key, float value) {
		return PropToJsonKeyPair(key, value, true, true);
	}

	public static string PropToJsonKeyPair(string key, int value) {
		return PropToJsonKeyPair(key, value, true, true);
	}

	public static string PropToJsonKeyPair(string key, DateTime value) {
		return PropToJsonKeyPair(key, value, true, true);
	}

	public static string PropToJsonKeyPair(string key, string value, bool addComma, bool escape) {
		return Pair(key, value == null ? "null" : Quote(value, escape), addComma);
	}

	public static string PropToJsonKeyPair(string key, float value, bool addComma, bool escape) {
		string number = value == Math.Floor(value) && Math.Abs(value) < 1e15f
			? ((long)value).ToString(CultureInfo.InvariantCulture)
			: value.ToString("R", CultureInfo.InvariantCulture);
		return Pair(key, number, addComma);
	}

	public static string PropToJsonKeyPair(string key, int value, bool addComma, bool escape) {
		return Pair(key, value.ToString(CultureInfo.InvariantCulture), addComma);
	}

	public static string PropToJsonKeyPair(string key, DateTime value, bool addComma, bool escape) {
		return Pair(key, Quote(value.ToString("O", CultureInfo.InvariantCulture), false), addComma);
	}

	static string Pair(string key, string json, bool addComma) {
		return Quote(key, true) + ":" + json + (addComma ? "," : "");
	}

	static string Quote(string s, bool escape) {
		return "\"" + (escape ? LambdaServices.JsonEscape(s) : s) + "\"";
	}

	/// <summary>
	/// Colours every BLUE_WORDS word (whole words, longest first) blue with rich-text tags.
	/// </summary>
	public static string AddColorsToText(string text) {
		if (string.IsNullOrEmpty(text)) {
			return text;
		}
		var words = BLUE_WORDS.Where(w => !string.IsNullOrEmpty(w)).Distinct().OrderByDescending(w => w.Length).Select(Regex.Escape);
		return Regex.Replace(text, "(?<!\\w)(" + string.Join("|", words) + ")(?!\\w)", m => ColorPalette.SetTextBlue(m.Value));
	}

	/// <summary>
	/// Puts a space before each capital that follows a lower-case letter: "solarField" gives "solar Field".
	/// </summary>
	public static string NormalizeCamelCase(string text) {
		return Regex.Replace(text ?? string.Empty, "(?<=[a-z])(?=[A-Z])", " ");
	}
}
