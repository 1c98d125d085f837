/*
 * Holds every game status by name and wraps the common ones in properties, some of which clamp or
 * derive their value. Awake fills the dictionary from the bundled start file. LoadData passes a
 * day's save through the same ReadStatuses, which updates entries in place, and SaveData writes
 * every entry back in that form. SetNewDay moves to the next morning, clears the daily prayer flag
 * and, on the payment day, records whether money falls short. It then refreshes the D-day text.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml;

/// <summary>
/// Every status by name. The start values come from Resources "XMLs/status"; a day's save is
/// "Saves/N_status.xml" for day N in the same form. time is minutes since midnight.
/// </summary>
public class StatusManager : Singleton<StatusManager> {
	public Dictionary<string, Status> statusDic = new Dictionary<string, Status>();

	/// <summary>
	/// 480 minutes is 8:00.
	/// </summary>
	public int morningTime = 480;

	void Awake() {
		// Awake runs when the Singleton getter first adds this component, so the statuses are in
		// place before instance returns.
		ReadStatuses((Resources.Load("XMLs/status") as TextAsset).text);
	}

	/// <summary>
	/// Each property throws KeyNotFoundException if the start file lacks its name. Money, Day and
	/// Time are stored without a range.
	/// </summary>
	public int money {
		get { return statusDic["Money"].intValue; }
		set { statusDic["Money"].intValue = value; }
	}

	public int mental {
		get { return statusDic["Mental"].intValue; }
		// Setting mental to 130 stores 100, and setting it to -5 stores 0. Hunger works the same
		// way.
		set { statusDic["Mental"].intValue = Mathf.Clamp(value, 0, 100); }
	}

	public int hunger {
		get { return statusDic["Hunger"].intValue; }
		set { statusDic["Hunger"].intValue = Mathf.Clamp(value, 0, 100); }
	}

	public int day {
		get { return statusDic["Day"].intValue; }
		set { statusDic["Day"].intValue = value; }
	}

	public int time {
		get { return statusDic["Time"].intValue; }
		set { statusDic["Time"].intValue = value; }
	}

	public int hour {
		// For a time of 810, hour is 13 and min is 30.
		get { return time / 60; }
	}

	public int min {
		get { return time % 60; }
	}

	// The index of a Talking node's text: 0 to 2.
	public int languageLevel {
		// The clamp applies only when the value is read; the stored value can lie outside 0 to 2.
		get { return Mathf.Clamp(statusDic["LanguageLevel"].intValue, 0, 2); }
	}

	public void SetProb() {
		// Random.Range with int arguments excludes the top, so Prob is 0 to 99.
		statusDic["Prob"].intValue = Random.Range(0, 100);
	}

	public void StatusChanged() {
		PaymentManager.instance.Refresh();
	}

	public void SetNewDay() {
		// The day is raised before the check, so the check sees the new day. Going from day 21 to
		// 22 sets moneyPassFail to whether money is below paymentMoney.
		day += 1;
		time = morningTime;
		statusDic["mosquePrayed"].boolValue = false;
		if (day == PaymentManager.instance.paymentDay) {
			statusDic["moneyPassFail"].boolValue = money < PaymentManager.instance.paymentMoney;
		}
		StatusChanged();
	}

	/// <summary>
	/// Existing statuses keep their objects, so parsed dialogues stay bound to them.
	/// </summary>
	void ReadStatuses(string xml) {
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml(xml);
		foreach (XmlNode node in xmlDoc.SelectSingleNode("Statuses").ChildNodes) {
			// Comments and whitespace nodes are skipped. An element named "Boolean" becomes a
			// BooleanStatus, and any other element name becomes a NumberStatus.
			if (node.NodeType != XmlNodeType.Element) continue;
			string name = node.Attributes["name"].Value;
			Status status;
			if (!statusDic.TryGetValue(name, out status)) {
				status = node.Name == "Boolean" ? (Status)new BooleanStatus() : new NumberStatus();
				status.name = name;
				statusDic.Add(name, status);
			}
			// The type of an existing entry wins over the element name, so the text is parsed as
			// that type.
			if (status is BooleanStatus)
				status.boolValue = bool.Parse(node.InnerText);
			else
				status.intValue = int.Parse(node.InnerText);
		}
	}


	public override void SaveData(string day) {
		XmlDocument xmlDoc = new XmlDocument();
		XmlElement body = xmlDoc.CreateElement("Statuses");
		xmlDoc.AppendChild(body);
		foreach (var pair in statusDic) {
			bool isBool = pair.Value is BooleanStatus;
			XmlElement element = xmlDoc.CreateElement(isBool ? "Boolean" : "Number");
			element.SetAttribute("name", pair.Key);
			// Every entry is written, including those never changed since the start values.
			element.InnerText = isBool ? (pair.Value.boolValue ? "true" : "false") : pair.Value.intValue.ToString();
			body.AppendChild(element);
		}
		xmlDoc.Save(SaveFile(day, "status"));
	}

	public override void LoadData(string day) {
		// Entries that are absent from the save keep their current values; they are not reset to
		// the start file.
		ReadStatuses(File.ReadAllText(SaveFile(day, "status")));
	}

	public override void DeleteData(string day) {
		File.Delete(SaveFile(day, "status"));
	}
}
