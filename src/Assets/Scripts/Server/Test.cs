/*
 * Listens for UDP datagrams on port 11000 from any address and logs each sender and its ASCII
 * text. Checking Available once per frame keeps Receive from blocking the main thread; the socket
 * closes when the object is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using UnityEngine;

using System.Text;
public class Test : MonoBehaviour
{
  const int listenPort = 11000;
  UdpClient listener;
  IEnumerator Start()
  {
        listener = new UdpClient(listenPort);
        IPEndPoint groupEP = new IPEndPoint(IPAddress.Any, listenPort);


        print("Waiting for broadcast");
        while (true)
        {
            if (listener.Available > 0)
            {
                byte[] bytes = listener.Receive(ref groupEP);

                print($"Received broadcast from {groupEP} :");
                print($" {Encoding.ASCII.GetString(bytes, 0, bytes.Length)}");
            }
            yield return null;
        }

    }

  void OnDestroy()
  {
        listener?.Close();
  }
}
