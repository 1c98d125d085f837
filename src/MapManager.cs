/*
 * Keeps the map screen's state and turns a MapClass into the strings the game needs. Awake sets
 * every icon visitable, marks every MapClass as not yet visited and fills the neighbour table from
 * the icon index. The string helpers build localization keys, scene ids and closing minutes from
 * the enum name. SaveData writes curMap, one CanVisit element per icon index and one FirstVisit
 * element per place. LoadData reads them back in that same order and sets transportMoney to 0.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml;

/// <summary>
/// The 15 map icons, indexed as in MapSelectScene.itemList: five columns by three rows, so dirMat
/// gives each icon's neighbour up, right, down and left (-1 for none). canVisit, isFirstVisit and
/// curMap are kept per day in "Saves/N_map.xml".
/// </summary>
public class MapManager : Singleton<MapManager> {
	/// <summary>
	/// MapClass.Factory stands at both index 4 and index 13, so those two icons share one
	/// isFirstVisit entry.
	/// </summary>
	public MapClass[] mapList = new MapClass[] {
		MapClass.Home, MapClass.Bureau, MapClass.Classroom, MapClass.BackStreet, MapClass.Factory,
		MapClass.Cafe, MapClass.GasStation, MapClass.Park, MapClass.Mosque, MapClass.Tent,
		MapClass.FF, MapClass.EF, MapClass.MF, MapClass.Factory, MapClass.Restaurant
	};
	/// <summary>
	/// One flag per icon index. All are true after Awake until LoadData overwrites them.
	/// </summary>
	public bool[] canVisit = new bool[15];
	public int curMap = 1;
	public Dictionary<MapClass, bool> isFirstVisit = new Dictionary<MapClass, bool>();
	/// <summary>
	/// dirMat[i, d] holds the neighbour of icon i in direction d, where 0 is up, 1 right, 2 down
	/// and 3 left.
	/// </summary>
	public int[,] dirMat = new int[15, 4];
	/// <summary>
	/// LoadData sets this to 0; nothing else in this class changes it.
	/// </summary>
	public int transportMoney;

	const int columns = 5;

	void Awake() {
		for (int i = 0; i < canVisit.Length; i++) {
			canVisit[i] = true;
			// Worked examples. Icon 7 is in column 2, so its neighbours are up 2, right 8, down 12
			// and left 6. Icon 4 is in the last column: right is -1 and down is 9. Icon 12 would
			// have down 17, which is not below 15, so down is -1.
			int col = i % columns;
			dirMat[i, 0] = i - columns >= 0 ? i - columns : -1;
			dirMat[i, 1] = col < columns - 1 ? i + 1 : -1;
			dirMat[i, 2] = i + columns < mapList.Length ? i + columns : -1;
			dirMat[i, 3] = col > 0 ? i - 1 : -1;
		}
		// This covers every value of the enum, including places that no icon shows.
		foreach (MapClass mapClass in System.Enum.GetValues(typeof(MapClass))) {
			isFirstVisit[mapClass] = true;
		}
	}

	public string mapName(MapClass mapClass) {
		// The key is the enum name after "map_name_", for example "map_name_Cafe". Localized
		// returns the key itself when it has no entry.
		return ("map_name_" + mapClass).Localized();
	}

	/// <summary>
	/// The minute a place closes. Home never closes, so the day can always end there.
	/// </summary>
	public int endTime(MapClass mapClass) {
		switch (mapClass) {
			case MapClass.Home:
				// 24 * 60 = 1440 minutes, which is midnight on the minutes-since-midnight clock.
				return 24 * 60;
			case MapClass.Bureau:
			case MapClass.Classroom:
			case MapClass.Factory:
			case MapClass.Cafe:
			case MapClass.Mosque:
			case MapClass.Park:
				return SessionPrefs.afternoonTime;
			default:
				return SessionPrefs.nightTime;
		}
	}

	public string endVisitStr(MapClass mapClass) {
		// The localized "map_end_visit" text is a format string whose {0} receives the place name.
		return string.Format("map_end_visit".Localized(), mapName(mapClass));
	}

	public string firstVisitStr(MapClass mapClass) {
		return ("map_first_visit_" + mapClass).Localized();
	}

	public string normalVisitStr(MapClass mapClass) {
		return string.Format("map_normal_visit".Localized(), mapName(mapClass));
	}

	/// <summary>
	/// Every other place gives its lower-case enum name. MapClass.FF, for example, gives "ff",
	/// which GetSceneFromMap sends to "food_selection".
	/// </summary>
	public string mapId(MapClass mapClass) {
		switch (mapClass) {
			case MapClass.Home: return "dorm_room";
			case MapClass.GasStation: return "gas_station";
			case MapClass.BackStreet: return "back_street";
			default: return mapClass.ToString().ToLower();
		}
	}

	public string doorId(MapClass mapClass) {
		return "door_map";
	}

	/// <summary>
	/// The three food places have no street of their own: they open the food menu.
	/// </summary>
	public string GetSceneFromMap(string map) {
		// These are the ids that mapId returns for FF, EF and MF.
		if (map == "ff" || map == "ef" || map == "mf")
			return "food_selection";
		return map;
	}


	public override void SaveData(string day) {
		XmlDocument xmlDoc = new XmlDocument();
		XmlElement body = xmlDoc.CreateElement("Map");
		body.SetAttribute("curMap", curMap.ToString());
		xmlDoc.AppendChild(body);
		for (int i = 0; i < canVisit.Length; i++) {
			XmlElement element = xmlDoc.CreateElement("CanVisit");
			// The elements carry no index attribute, so LoadData matches them to icons by position
			// alone.
			element.InnerText = canVisit[i] ? "true" : "false";
			body.AppendChild(element);
		}
		foreach (var pair in isFirstVisit) {
			XmlElement element = xmlDoc.CreateElement("FirstVisit");
			element.SetAttribute("map", pair.Key.ToString());
			element.InnerText = pair.Value ? "true" : "false";
			body.AppendChild(element);
		}
		xmlDoc.Save(SaveFile(day, "map"));
	}

	public override void LoadData(string day) {
		XmlDocument xmlDoc = new XmlDocument();
		// External DTDs and entities are not resolved while the file is read.
		xmlDoc.XmlResolver = null;
		xmlDoc.Load(SaveFile(day, "map"));
		XmlNode body = xmlDoc.SelectSingleNode("Map");
		// A file without the curMap attribute throws here before anything else changes.
		curMap = int.Parse(body.Attributes["curMap"].Value);
		transportMoney = 0;
		XmlNodeList visits = body.SelectNodes("CanVisit");
		// Surplus elements are ignored, and icons beyond the last element keep their current
		// flags. A file with 10 CanVisit elements leaves icons 10 to 14 unchanged.
		for (int i = 0; i < visits.Count && i < canVisit.Length; i++) {
			canVisit[i] = bool.Parse(visits[i].InnerText);
		}
		foreach (XmlNode node in body.SelectNodes("FirstVisit")) {
			// A map name that is not a MapClass makes Enum.Parse throw. Places missing from the
			// file keep their current value.
			MapClass mapClass = (MapClass)System.Enum.Parse(typeof(MapClass), node.Attributes["map"].Value);
			isFirstVisit[mapClass] = bool.Parse(node.InnerText);
		}
	}

	public override void DeleteData(string day) {
		// File.Delete does nothing when the file is absent, but it throws if the Saves folder
		// itself is missing.
		File.Delete(SaveFile(day, "map"));
	}
}
