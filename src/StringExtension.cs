using UnityEngine;
using System.Text.RegularExpressions;

public static class StringExtension {
	/// <summary>
	/// The text's localization entry, or the text itself where it has none, as for text that is
	/// already localized.
	/// </summary>
	public static string Localized(this string str) {
		string text;
		if (LocalizationHelper.instance.localizationDic.TryGetValue(str, out text)) return text;
		return str;
	}

	public static string LocalizedMail(this string str) {
		return LocalizationHelper.instance.mailDic[str];
	}

	/// <summary>
	/// "{Name}" becomes the value of that status; an unknown name stays as it is.
	/// </summary>
	public static string EscapeStatus(this string str) {
		return Regex.Replace(str, "\\{(\\w+)\\}", match => {
			Status status;
			if (!StatusManager.instance.statusDic.TryGetValue(match.Groups[1].Value, out status)) return match.Value;
			return status is BooleanStatus ? status.boolValue.ToString() : status.intValue.ToString();
		});
	}
}

public static class VectorExtension {
	public static Vector3 ChangeYZ(this Vector3 vector, float y, float z) {
		return new Vector3(vector.x, y, z);
	}
}
