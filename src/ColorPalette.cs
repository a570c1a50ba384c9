/*
 * Holds shared game colours as static fields, each built from 0–255 channel values divided by 255,
 * plus helpers that copy a colour with a new alpha and turn colours into hex strings. The SetText
 * methods wrap text in a rich-text color tag built from ToRGBAHex, so the tag always carries
 * alpha. The fields are mutable statics, so changing one changes every tag built after it.
 */
using UnityEngine;

public static class ColorPalette
{	
	public static Color blue = new Color(1f/255, 222f/255, 1f);
	public static Color green = new Color(0, 1f, 23f/255);
	public static Color purple = new Color(251f/255, 0, 1f);
	public static Color orange = new Color(248f/255, 119f/255, 7f/255);
	public static Color red = new Color(215f/255, 0, 0);
	public static Color yellow = new Color(248f/255, 241f/255, 7f/255);
	public static Color black = new Color(32f/255, 32f/255, 32f/255);
	public static Color white = new Color(240f/255, 240f/255, 240f/255);
	public static Color gray = new Color(100f/255, 100f/255, 100f/255);
	public static Color lightGray = new Color(170f/255, 170f/255, 170f/255);

	/// <summary>
	/// Keeps the RGB channels and replaces only alpha; the passed colour is a struct, so the
	/// caller's value is unchanged.
	/// </summary>
	public static Color GetTransparent (Color baseColor , float alpha) {
		return new Color (baseColor.r, baseColor.g, baseColor.b, alpha);
	}
	public static Color GetTransparent (Color baseColor) {
		return GetTransparent(baseColor, 0.2f);
	}

	/// <summary>
	/// Drops alpha, and each channel becomes two uppercase hex digits.
	/// </summary>
	public static string ToRGBHex(Color c) {
		return string.Format("#{0:X2}{1:X2}{2:X2}", ToByte(c.r), ToByte(c.g), ToByte(c.b));
	}
	
	// Returns a hex string from a Color (ex: #FFFFFF88)
	public static string ToRGBAHex(Color c) {
		return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
	}

	public static string SetTextBlue(string text) {
		return "<color="+ ToRGBAHex(blue) + ">" + text + "</color>";
	}

	public static string SetTextGreen(string text) {
		return "<color="+ ToRGBAHex(green) + ">" + text + "</color>";
	}

	public static string SetTextYellow(string text) {
		return "<color="+ ToRGBAHex(yellow) + ">" + text + "</color>";
	}

	public static string SetTextOrange(string text) {
		return "<color="+ ToRGBAHex(orange) + ">"+ text +"</color>";
	}

	public static string SetTextRed(string text) {
		return "<color="+ ToRGBAHex(red) + ">" + text + "</color>";
	}

	public static string SetTextGray(string text) {
		return "<color="+ ToRGBAHex(gray) + ">" + text + "</color>";
	}

	/// <summary>
	/// Clamps to 0..1 and then truncates rather than rounds, so 0.5 gives 127 (127.5 cut down), 1
	/// gives 255, and an out-of-range value like -0.3 gives 0.
	/// </summary>
	private static byte ToByte(float f) {
		f = Mathf.Clamp01(f);
		return (byte)(f * 255);
	}
}
