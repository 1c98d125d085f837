using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The map screen's tips are the localization keys "tip_0", "tip_1", and so on.
/// </summary>
public class TipManager : Singleton<TipManager> {
	public string SelectTip() {
		List<string> tips = new List<string>();
		for (int i = 0; LocalizationHelper.instance.localizationDic.ContainsKey("tip_" + i); i++) {
			tips.Add("tip_" + i);
		}
		if (tips.Count == 0) return string.Empty;
		return tips[Random.Range(0, tips.Count)].Localized();
	}
}
