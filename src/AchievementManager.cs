/*
 * Holds five achievement flags and stores them as attributes of one Achievements element, in a
 * file per day. SaveData writes each flag with ToString, and LoadData parses the same attribute
 * names back, so the two must change together.
 */
using UnityEngine;
using System.IO;
using System.Xml;

/// <summary>
/// The achievement flags, kept per day in "Saves/N_achievement.xml". Without a Steam client they
/// are sent nowhere.
/// </summary>
public class AchievementManager : Singleton<AchievementManager> {
	public bool achVisitBackAlley;
	public bool achVisitGas;
	public bool achVisitRestaurant;
	public bool achVisitTent;
	public bool achEatHalalFood;


	public override void SaveData(string day) {
		XmlDocument xmlDoc = new XmlDocument();
		XmlElement body = xmlDoc.CreateElement("Achievements");
		body.SetAttribute("visitBackAlley", achVisitBackAlley.ToString());
		body.SetAttribute("visitGas", achVisitGas.ToString());
		body.SetAttribute("visitRestaurant", achVisitRestaurant.ToString());
		body.SetAttribute("visitTent", achVisitTent.ToString());
		body.SetAttribute("eatHalalFood", achEatHalalFood.ToString());
		xmlDoc.AppendChild(body);
		xmlDoc.Save(SaveFile(day, "achievement"));
	}

	public override void LoadData(string day) {
		XmlDocument xmlDoc = new XmlDocument();
		// With no resolver, loading never fetches DTDs or external entities.
		xmlDoc.XmlResolver = null;
		xmlDoc.Load(SaveFile(day, "achievement"));
		XmlNode body = xmlDoc.SelectSingleNode("Achievements");
		// bool.Parse accepts the "True" and "False" strings that SaveData wrote.
		achVisitBackAlley = bool.Parse(body.Attributes["visitBackAlley"].Value);
		achVisitGas = bool.Parse(body.Attributes["visitGas"].Value);
		achVisitRestaurant = bool.Parse(body.Attributes["visitRestaurant"].Value);
		achVisitTent = bool.Parse(body.Attributes["visitTent"].Value);
		achEatHalalFood = bool.Parse(body.Attributes["eatHalalFood"].Value);
	}

	public override void DeleteData(string day) {
		// File.Delete does not throw when the day's file is absent.
		File.Delete(SaveFile(day, "achievement"));
	}
}
