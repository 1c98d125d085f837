/*
 * Loads the current language's UI strings and mail texts from Resources XML into two dictionaries,
 * setting "eng" as the language on first run. UpdateLang reloads both tables after the language
 * setting changes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class LocalizationHelper {
	public Dictionary<string, string> localizationDic = new Dictionary<string, string>();
	public Dictionary<string, string> mailDic = new Dictionary<string, string>();

	/// <summary>
	/// Created when the class is first used, so the language files are loaded at that moment.
	/// </summary>
	public static LocalizationHelper instance = new LocalizationHelper();

	private LocalizationHelper() {
		// Default Language : English
		if (!PlayerPrefs.HasKey("language")) {
			PlayerPrefs.SetString("language", "eng");
		}
		UpdateLang();
	}

	public void UpdateLang() {
		// For localization strings
		XmlDocument xmlDoc = new XmlDocument();
		// The file name is the language code stored in PlayerPrefs.
		xmlDoc.LoadXml((Resources.Load("XMLs/strings/" + PlayerPrefs.GetString("language")) as TextAsset).text);
		XmlNode body = xmlDoc.SelectSingleNode("Dictionary");
		localizationDic.Clear();
		foreach (XmlNode node in body.ChildNodes) {
			// Each child element's tag name becomes the key and its inner text the value.
			// Non-element children are skipped, and a repeated tag name makes Add throw.
			if (node.NodeType != XmlNodeType.Element) continue;
			localizationDic.Add(node.Name, node.InnerText);
		}

		// For mail dictionary
		xmlDoc = new XmlDocument();
		xmlDoc.LoadXml((Resources.Load("XMLs/Mail/" + PlayerPrefs.GetString("language")) as TextAsset).text);
		body = xmlDoc.SelectSingleNode("Dictionary");
		mailDic.Clear();
		foreach (XmlNode node in body.ChildNodes) {
			if (node.NodeType != XmlNodeType.Element) continue;
			mailDic.Add(node.Name, node.InnerText);
		}
	}
}
