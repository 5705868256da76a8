using UnityEngine;

/// <summary>
/// メッセージを受け取って　Debug.Log　で出力する。
/// </summary>
public class MessageReceiver : MonoBehaviour, IMessageReceiver
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    /// <summary>
    /// Called through IMessageReceiver; it only logs a fixed line, so it shows that a message
    /// arrived but nothing about its content.
    /// </summary>
    public void OnReceived()
    {
        Debug.Log("受け取った");
    }
}
