/// <summary>
/// Contract for saving, loading and deleting data keyed by a day string.
/// </summary>
public interface Manager
{
    void SaveData(string day);
    void LoadData(string day);
    void DeleteData(string day);

}
