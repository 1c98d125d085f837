/// <summary>
/// One receipt line: a localization key and the money it brought (negative for a cost).
/// </summary>
public class SingleReceipt {
	public string name;
	public int money;

	public SingleReceipt(string name, int money) {
		this.name = name;
		this.money = money;
	}
}
