using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The day's receipts by type key, in the order the types were first used. ReceiptScene shows and
/// then empties them, so nothing is kept per day, and a loaded day starts with none.
/// </summary>
public class ReceiptManager : Singleton<ReceiptManager> {
	public Dictionary<string, List<SingleReceipt>> typeDic = new Dictionary<string, List<SingleReceipt>>();

	public void AddReceipt(string type, string name, int money) {
		if (!typeDic.ContainsKey(type)) {
			typeDic.Add(type, new List<SingleReceipt>());
		}
		typeDic[type].Add(new SingleReceipt(name, money));
	}

	public override void LoadData(string day) {
		typeDic.Clear();
	}
}
