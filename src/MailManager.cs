using UnityEngine;

/// <summary>
/// curMail is a key of LocalizationHelper.mailDic: "mail_N" for day N.
/// </summary>
public class MailManager : Singleton<MailManager> {
	public string curMail;

	/// <summary>
	/// The mail of the current day, or of the latest earlier day that has one.
	/// </summary>
	public void SetCurrentMail() {
		for (int day = StatusManager.instance.day; day >= 0; day--) {
			if (LocalizationHelper.instance.mailDic.ContainsKey("mail_" + day)) {
				curMail = "mail_" + day;
				return;
			}
		}
	}
}
