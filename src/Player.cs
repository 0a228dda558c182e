/// <summary>
/// A player of this device: id (its index in PlayerPrefs) and name.
/// </summary>
public class Player
{
	private int m_id;
	private string m_name = "Player";

	public void SetID(int a_id){m_id = a_id;}
	public int GetID(){return m_id;}

	public void SetName(string a_name){m_name = a_name;}
	public string GetName(){return m_name;}
}
