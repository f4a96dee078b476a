/*
 * Queries NTP servers over UDP for the current time and passes a UTC DateTime, or null on failure,
 * to a callback. Get starts a thread that opens a socket and chains asynchronous connect, send and
 * receive through the callbacks below. One SocketRequest carries the socket, buffer, retry count
 * and callback between those steps. Servers come from a fixed list, starting at a random index and
 * stepping forward on each lookup. The callback runs off Unity's main thread, at most once per
 * request.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

public static class ServerTime
{
    private static int RetryLimit = 3;
    private static string[] ServerList = new string[] { "time.windows.com", "0.pool.ntp.org", "1.pool.ntp.org", "2.pool.ntp.org", "3.pool.ntp.org" };

    private static System.Random Rand { get; set; }
    private static int NextServerIndex { get; set; }
    private static Thread LastThread { get; set; }

    public static void Get(Action<DateTime?> callback)
    {
        // Advances the server index, and the endpoint lookup below advances it again, so each Get
        // moves two places through the list.
        GetNextAddress();
        try
        {
            Thread thread = LastThread = new Thread(() =>
            {
                SocketRequest request = new SocketRequest()
                {
                    Socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp),
                    Callback = callback
                };
                try
                {
                    // 3000 ms limits; the receive limit is also how long OnSendCallback waits for
                    // a reply.
                    request.Socket.SendTimeout = request.Socket.ReceiveTimeout = 3000;
                    request.Socket.BeginConnect(GetNextEndpoint(), OnConnectCallback, request);
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                    request.TriggerCallback(null);
                }
            });
            thread.Start();
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            callback(null);
        }
    }

    private static string GetNextAddress()
    {
        // The first call picks a random start, and each later call moves one server forward,
        // wrapping at the end: with five servers, index 4 becomes 0.
        if (Rand == null)
        {
            Rand = new System.Random();
            NextServerIndex = Rand.Next(ServerList.Length);
        }
        else
        {
            NextServerIndex = (NextServerIndex + 1) % ServerList.Length;
        }
        return ServerList[NextServerIndex];
    }

    private static IPEndPoint GetNextEndpoint()
    {
        // DNS resolution runs synchronously here, on the worker thread or in a socket callback;
        // the first resolved address is used, on NTP's port 123.
        return new IPEndPoint(Dns.GetHostEntry(GetNextAddress()).AddressList[0], 123);
    }

    private static void OnConnectCallback(IAsyncResult asyncResult)
    {
        SocketRequest request = (SocketRequest)asyncResult.AsyncState;
        Socket socket = request.Socket;
        try
        {
            socket.EndConnect(asyncResult);
            if (!socket.Connected)
            {
                request.AttemptRetry();
                return;
            }

            // NTP request header: client mode, version 3
            byte[] buffer = new byte[48];
            buffer[0] = 27;
            request.Buffer = buffer;
            socket.BeginSend(buffer, 0, 48, SocketFlags.None, OnSendCallback, request);
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            request.TriggerCallback(null);
        }
    }

    private static void OnSendCallback(IAsyncResult asyncResult)
    {
        SocketRequest request = (SocketRequest)asyncResult.AsyncState;
        Socket socket = request.Socket;
        try
        {
            int bytesSent = socket.EndSend(asyncResult);
            if (bytesSent <= 0)
            {
                request.AttemptRetry();
                return;
            }
            IAsyncResult receiveResult = socket.BeginReceive(request.Buffer, 0, request.Buffer.Length, SocketFlags.None, OnReceiveCallback, request);
            // If no reply arrives within ReceiveTimeout, the socket is closed so the receive does
            // not stay pending.
            if (!receiveResult.AsyncWaitHandle.WaitOne(socket.ReceiveTimeout))
            {
                socket.Close();
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            request.TriggerCallback(null);
        }
    }

    private static void OnReceiveCallback(IAsyncResult asyncResult)
    {
        SocketRequest request = (SocketRequest)asyncResult.AsyncState;
        Socket socket = request.Socket;
        try
        {
            int bytesReceived = socket.EndReceive(asyncResult);
            if (bytesReceived <= 0)
            {
                request.AttemptRetry();
                return;
            }
            socket.Close();
            request.TriggerCallback(request.TryConvertToDateTime());
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            request.TriggerCallback(null);
        }
    }

    private class SocketRequest
    {
        public Socket Socket { get; set; }
        public Action<DateTime?> Callback { get; set; }
        public int RetryCount { get; set; }
        public byte[] Buffer { get; set; }

        public void AttemptRetry()
        {
            // Retries reuse the same socket, aimed at the next server. With RetryLimit 3, the
            // first two failures that reach here retry and the third reports null, giving three
            // attempts in all.
            RetryCount++;
            if (RetryCount < RetryLimit)
            {
                Socket.BeginConnect(GetNextEndpoint(), OnConnectCallback, this);
            }
            else
            {
                Debug.Log("Failed to get server time after " + RetryLimit + " attempts");
                TriggerCallback(null);
            }
        }

        public DateTime? TryConvertToDateTime()
        {
            try
            {
                // transmit timestamp: seconds and fraction since 1900
                ulong seconds = BitConverter.ToUInt32(Buffer, 40);
                ulong fraction = BitConverter.ToUInt32(Buffer, 44);
                // NTP fields are big-endian while BitConverter reads in machine order, so on a
                // little-endian machine each value is byte-reversed, e.g. 0x01020304 becomes
                // 0x04030201.
                seconds = SwapEndianness(seconds);
                fraction = SwapEndianness(fraction);

                // The fraction counts units of 1/2^32 second, so fraction 0x80000000 adds 500 ms;
                // multiplying before dividing keeps the millisecond precision.
                ulong milliseconds = seconds * 1000ul + fraction * 1000ul / 4294967296ul;
                DateTime time = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds((long)milliseconds);
                return time;
            }
            catch (Exception e)
            {
                Debug.Log("Failed to convert server response to timestamp: " + e.Message);
                return null;
            }
        }

        private static uint SwapEndianness(ulong x)
        {
            return (uint)(((x & 0x000000ff) << 24) +
                          ((x & 0x0000ff00) << 8) +
                          ((x & 0x00ff0000) >> 8) +
                          ((x & 0xff000000) >> 24));
        }

        public void TriggerCallback(DateTime? result)
        {
            if (Callback == null)
            {
                return;
            }
            Callback(result);
            // Cleared after the first call so a later error or retry path cannot call back twice.
            Callback = null;
        }
    }
}
