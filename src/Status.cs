using UnityEngine;

/// <summary>
/// A named game value: NumberStatus uses intValue, BooleanStatus uses boolValue.
/// </summary>
public abstract class Status {
	public string name;
	public int intValue;
	public bool boolValue;

	public abstract EType GetEType();
}

public class NumberStatus : Status {
	public override EType GetEType() {
		return EType.Number;
	}
}

public class BooleanStatus : Status {
	public override EType GetEType() {
		return EType.Boolean;
	}
}
