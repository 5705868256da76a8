/*
 * Extending IEventSystemHandler lets ExecuteEvents find and call implementers on a GameObject.
 */
using UnityEngine.EventSystems;

/// <summary>
/// ExecuteEventsで送られるメッセージを受け取る
/// </summary>
public interface IMessageReceiver : IEventSystemHandler
{
	void OnReceived();
}
