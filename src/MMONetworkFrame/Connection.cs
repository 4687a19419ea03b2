/*
 * Wraps one TCP Socket and exchanges JSON messages framed as a 4-byte length (BitConverter byte
 * order) followed by a GZip-compressed UTF-8 JSON body. AttachSocket starts a chain of
 * asynchronous receives. Each ReceiveComplete parses every complete frame in recvBuff and then
 * posts the next receive. Decoded messages go straight to OnJsonIn on the socket callback thread;
 * without that handler they wait in recvPackets until ProcessJsonPackets hands them to
 * OnJsonHandler on the caller's thread. Outgoing frames are queued and sent one at a time, and
 * every error path ends in Shutdown, which clears socket so later callbacks return early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Net;
using UnityEngine;
using System.Text;
using LitJson;

namespace MMONetworkFrame
{
    public class Connection
    {
        //发送缓存队列
        private Queue<byte[]> sendingQueue = new Queue<byte[]>();

        //待接收Packet队列
        private Queue<JsonData> recvPackets = new Queue<JsonData>();

        //待处理Packet记录
        private Queue<JsonData> recvQueue = new Queue<JsonData>();

        //接收缓存
        private byte[] recvBuff = new byte[1024*256];

        //发送数据相关
        private byte[] sendingData = null;
        /// <summary>
        /// Offset of the next unsent byte in sendingData; a non-null sendingData marks a send in
        /// flight.
        /// </summary>
        private int sentBytes = 0;

        //总共已发送
        private long totalSent = 0;
        // 总共已收到
        private long totalRecv = 0;

        //上次接收数
        private int recvBytes = 0;

        // 上次心跳时间
        private DateTime dtLastReceivePacket;

        public Socket socket;

        private string remoteAddress;

        public static Log log = null;

        /// <summary>
        /// Optional error sink shared by all connections; every call site checks it for null before
        /// logging.
        /// </summary>
        public static LogError logError;

        /// <summary>
        /// Invoked from Shutdown only while socket is still set, so at most once per attached
        /// socket.
        /// </summary>
        public ConnectionChangeCallback OnDisconnect;

        /// <summary>
        /// When set, it receives each decoded packet immediately on the receive callback thread,
        /// and recvPackets is bypassed.
        /// </summary>
        public JsonPacketProcessor OnJsonIn;

        public object customObj;

        /// <summary>
        /// Receives queued packets only when ProcessJsonPackets runs; it plays no part for packets
        /// delivered through OnJsonIn.
        /// </summary>
        public JsonPacketProcessor OnJsonHandler;

        public Connection()
        {
        }

        public void AttachSocket(Socket sock)
        {
            dtLastReceivePacket = DateTime.Now;
            socket = sock;
            // Cached now so RemoteAddress keeps returning it for log messages after Shutdown sets
            // socket to null.
            RemoteAddress();
            // Starts the receive chain, which ReceiveComplete reposts after each completion until
            // socket is cleared.
            ReceivePacket();
        }

        /// <summary>
        /// Chooses between immediate dispatch through OnJsonIn and queuing for ProcessJsonPackets;
        /// the lock is needed because this runs on socket callback threads.
        /// </summary>
        public void OnReceivedPacket(JsonData json)
        {
            if (OnJsonIn != null)
            {
                OnJsonIn(this, json);
            }
            else
            {
                lock (recvPackets)
                {
                    recvPackets.Enqueue(json);
                }
            }
        }

        void ReceivePacket()
        {
            try
            {
                if (socket == null)
                {
                    return;
                }

                // Reads into the free tail of recvBuff after the recvBytes bytes still waiting to
                // be parsed, so a frame split across reads is joined in place.
                socket.BeginReceive(recvBuff, recvBytes, recvBuff.Length - recvBytes, SocketFlags.None, new AsyncCallback(ReceiveComplete), this);
            }
            catch (Exception e)
            {
                if(logError!=null)
                    logError("ReceivePacket Exception " + e.Message);
                Shutdown();
            }
        }


        void ReceiveComplete(IAsyncResult ar)
        {
            try
            {
                if (socket == null)
                {
                    return;
                }

                int bytes = socket.EndReceive(ar);
                // Zero bytes means the peer closed the connection.
                if (bytes == 0)
                {
                    Shutdown();
                }
                else if (0 < bytes)
                {
                    recvBytes += bytes;
                    totalRecv += bytes;
                    // Parses at most 100 frames per completion; complete frames left over stay in
                    // recvBuff for a later completion.
                    for (int i = 0; i < 100; i++)
                    {
                        if (recvBytes < 4) //packetLen占用4个字节
                        {
                            break;
                        }
                        // The header holds the body length only, without its own 4 bytes, as
                        // written by ConvertJsonToByteArray.
                        int packetLen = BitConverter.ToInt32(recvBuff, 0);
                        // A length beyond recvBuff.Length - 4 could never fit in the buffer, so
                        // the stream is treated as corrupt; this cap also means a full buffer
                        // always holds a complete frame.
                        if (packetLen < 0 || packetLen > recvBuff.Length - 4)
                        {
                            if (logError != null)
                                logError(string.Format("conn {0} invalid packet length:{1}", RemoteAddress(), packetLen));
                            Shutdown();
                            return;
                        }
                        if (recvBytes >= packetLen + 4)
                        {
                            try
                            {
                                byte[] packData = new byte[packetLen];
                                Array.Copy(recvBuff, 4, packData, 0, packetLen);
                                byte[] uncompressData = GZipUncompress(packData);
                                string jsonString = Encoding.UTF8.GetString(uncompressData);
                                JsonData json = JsonMapper.ToObject(jsonString);

                                OnReceivedPacket(json);                                
                            }
                            catch (Exception e)
                            {
                                if (logError != null)
                                    logError(string.Format("conn {0} recv exception:{1}", RemoteAddress(), e.Message));
                                Shutdown();
                                // Ends the loop after the compaction below; ReceivePacket then
                                // returns at once because Shutdown cleared socket.
                                i = 100;
                            }

                            // Example: with recvBytes 10 and packetLen 3, one 7-byte frame is
                            // consumed, and the remaining 3 bytes move to the front and, being
                            // under 4, end the loop until more data arrives.
                            if (recvBytes > packetLen + 4)
                            {
                                Array.Copy(recvBuff, packetLen + 4, recvBuff, 0, recvBytes - packetLen - 4);
                            }
                            recvBytes = recvBytes - packetLen - 4;
                            if (recvBytes < 4) //packetLen占用4个字节
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                ReceivePacket();
            }
            catch (Exception e)
            {
                if (logError != null)
                    logError(string.Format("ReceiveComplete {0}", e.Message));
                Shutdown();
            }
        }

        /// <summary>
        /// Computes the endpoint text once and returns the cached value afterwards, or null if no
        /// socket was ever attached.
        /// </summary>
        public string RemoteAddress()
        {
            if (remoteAddress == null && socket != null)
            {
                remoteAddress = ((IPEndPoint)socket.RemoteEndPoint).ToString();
            }

            return remoteAddress;
        }

        public void SendData(byte[] data)
        {
            // Data passed while not connected is dropped without error.
            if (socket != null && socket.Connected)
            {
                lock (sendingQueue)
                {
                    sendingQueue.Enqueue(data);
                }
                DoSend();
            }
        }

        void DoSend()
        {
            lock (sendingQueue)
            {
                // Starts a send only when none is in flight; SendCallback calls DoSend again once
                // the current buffer is finished, which keeps frames in queue order with one
                // BeginSend chain at a time.
                if (sendingData == null && sendingQueue.Count > 0)
                {
                    sendingData = sendingQueue.Dequeue();
                    sentBytes = 0;
                    socket.BeginSend(sendingData, sentBytes, sendingData.Length - sentBytes, SocketFlags.None, new AsyncCallback(SendCallback), this);
                }
            }
        }

        void SendCallback(IAsyncResult ar)
        {
            try
            {
                if (socket == null)
                {
                    return;
                }
                int nSent = socket.EndSend(ar);
                if (nSent >= 0)
                {
                    sentBytes += nSent;
                }
                // A partial send continues with only the remaining bytes; for example, a 1000-byte
                // frame with 600 sent resumes at offset 600 for 400 bytes.
                if (sentBytes == sendingData.Length)
                {
                    totalSent += sentBytes;
                    sentBytes = 0;
                    sendingData = null;
                }
                else
                {
                    socket.BeginSend(sendingData, sentBytes, sendingData.Length - sentBytes, SocketFlags.None, new AsyncCallback(SendCallback), this);
                }
                // Starts the next queued frame if this one finished; it does nothing while a
                // remainder send is pending.
                DoSend();
            }
            catch (Exception e)
            {
                if (logError != null)
                    logError(string.Format("SendCallback Exception {0}", e.Message));
                Shutdown();
            }
        }

        public void Shutdown()
        {
            // Repeated calls do nothing once socket is null, and errors from socket.Shutdown are
            // ignored so OnDisconnect still runs.
            if (socket != null)
            {
                try
                {
                    socket.Shutdown(SocketShutdown.Both);
                }
                catch (Exception)
                {
                }
                socket = null;
                if (OnDisconnect != null)
                {
                    OnDisconnect(this);
                }
            }
        }

        public static byte[] ConvertJsonToByteArray(JsonData json)
        {
            byte[] jsonBytes = System.Text.Encoding.UTF8.GetBytes(json.ToJson());
            jsonBytes = GZipCompress(jsonBytes);
            // The prefix is the compressed length; for example, a 120-byte GZip body yields 4
            // length bytes plus 120, for 124 bytes in total.
            byte[] lenBytes = System.BitConverter.GetBytes(jsonBytes.Length);

            return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Concat(lenBytes, jsonBytes));
        }

        public static byte[] GZipCompress(byte[] rawData)
        {
            MemoryStream ms = new MemoryStream();
            ICSharpCode.SharpZipLib.GZip.GZipOutputStream compressedzipStream = new ICSharpCode.SharpZipLib.GZip.GZipOutputStream(ms);
            compressedzipStream.Write(rawData, 0, rawData.Length);
            compressedzipStream.Close();
            return ms.ToArray();
        }

        public static byte[] GZipUncompress(byte[] byteArray)
        {
            ICSharpCode.SharpZipLib.GZip.GZipInputStream compressedzipStream = new ICSharpCode.SharpZipLib.GZip.GZipInputStream(new MemoryStream(byteArray));
            MemoryStream outBuffer = new MemoryStream(65536); // 64k
            int block;
            byte[] data = new byte[65536]; // 64k
            while ((block = compressedzipStream.Read(data, 0, data.Length)) != 0)
            {
                outBuffer.Write(data, 0, block);
            }
            return outBuffer.ToArray();
        }

        public void SendJson(JsonData json)
        {
            SendData(ConvertJsonToByteArray(json));
        }

        public void ProcessJsonPackets()
        {
            // Drains everything queued, including packets added by the receive thread while it
            // runs; packets are dequeued even when OnJsonHandler is null and are then dropped.
            while (recvPackets.Count > 0)
            {
                JsonData jsonData = null;

                lock (recvPackets)
                {
                    jsonData = recvPackets.Dequeue();
                }

                if (OnJsonHandler != null)
                {
                    OnJsonHandler(this, jsonData);
                }
            }
        }
    }
}
