// Stand-in for Google Play Games' real-time rooms, a game's server: no server or second device is
// here, so the room mirrors this device. Each broadcast reaches the listeners as sent by one other
// participant, other_participant_id.
public class GoogleGPGS
{
	static GoogleGPGS instance = new GoogleGPGS();
	public string other_participant_id = "participant_2";

	public static GoogleGPGS Instance()
	{
		return instance;
	}

	public void BroadcastUnreliableMessage(string roomId, byte[] data)
	{
		GoogleGPGSAgent.Deliver(other_participant_id, data);
	}
}

public static class GoogleGPGSAgent
{
	public static event System.Action<string, byte[]> OnMessageReceived;

	internal static void Deliver(string senderId, byte[] data)
	{
		OnMessageReceived?.Invoke(senderId, data);
	}
}
