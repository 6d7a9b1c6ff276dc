/*
 * Sends the given message name through SendMessage to every receiver object, in array order.
 */
using UnityEngine;

public class MessageSender : MonoBehaviour {
    public GameObject[] receiver;

    public void SendMessageToAllReceiver(string message)
    {
        for (int i = 0; i < receiver.Length; i++ )
        {
            receiver[i].SendMessage(message);
        }
    }
}
