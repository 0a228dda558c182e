/// <summary>
/// Plain data holder pairing an id with a currency amount.
/// </summary>
public class ServerDataVC
{
	public int m_id;
	public int	m_currency;
}
