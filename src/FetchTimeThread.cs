using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public class FetchTimeThread
{
    /// <summary>
    /// Guards _dateTime so reads and writes of result from different threads do not interleave.
    /// </summary>
    private object            locker;
    private String            ntpServer;
    private Nullable<DateTime>      _dateTime;
    /// <summary>
    /// Null means no answer yet, DateTime.MinValue means any failure, and otherwise it holds the
    /// server time shifted to local time.
    /// </summary>
    public Nullable<DateTime> result { 
        get 
        {
            lock (locker)
            {
                return _dateTime;
            }
        }
        set 
        {
            lock (locker)
            {
                _dateTime = value;
            }
        }
    }

    public FetchTimeThread(String address)
    {
        locker    = new Object();
        ntpServer = address;
        result    = default(Nullable<DateTime>);
    }

    public void Run()
    {
        IPAddress[] addressList = null;
        try
        {
            IAsyncResult lookupResult = Dns.BeginGetHostEntry(ntpServer, null, null);
            int loopCount = 0;
            // Polls every 200 ms, and after 25 polls (about 5 seconds) the lookup counts as
            // failed.
            while (!lookupResult.IsCompleted)
            {
                Thread.Sleep(200);
                loopCount ++;
                if (loopCount > 25)
                {
                    result = DateTime.MinValue;
                    return;
                }
            }
            addressList = Dns.EndGetHostEntry(lookupResult).AddressList;
        }
        catch (SocketException)
        {
            result = DateTime.MinValue;
            return;
        }
        
        if (addressList == null || addressList.Length == 0)
        {
            result = DateTime.MinValue;
            return;
        }
        // Only the first resolved address is tried, on NTP port 123.
        IPEndPoint ipEndPoint = new IPEndPoint(addressList[0], 123);
        
        // SNTP packet
        Socket socket = new Socket(ipEndPoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
        // The reply is read back into this same 48-byte buffer, so the offsets below index the
        // server's answer.
        byte[] ntpData = new byte[48];
        try
        {
            socket.Connect(ipEndPoint);
            ntpData[0] = 0x1B; // LI = 0 (no warning), VN = 3 (IPv4 only), Mode = 3 (Client Mode)
            for (int i = 1; i < 48; i++)
            {
                ntpData[i] = 0;
            }
            socket.Send(ntpData);
            
            // set receive timeout to avoid being block forever
            socket.ReceiveTimeout = 1500;
            // Receive return the total number of bytes received,
            // copy the protion of bytes to NTP packet.
            socket.Receive(ntpData);
        }
        catch (SocketException)
        {
            // no answer in time, or the send failed
            socket.Close();
            result = DateTime.MinValue;
            return;
        }

        // Offset to get to the "Transmit Timestamp" field (time at which the reply 
        // departed the server for the client, in 64-bit timestamp format."
        const byte serverReplyTime = 40;
        // Get the seconds part, the seconds field is the whole 1-4 bytes
        ulong intPart = 0;
        // Fraction part
        ulong fractPart = 0;
        // Get Integer part
        for (int i = 0; i <= 3; i++)
            intPart = 256 * intPart + ntpData[serverReplyTime + i];
        // Get fraction part
        for (int i = 4; i <= 7; i++)
            fractPart = 256 * fractPart + ntpData[serverReplyTime + i];
        // Change to milliseconds
        ulong milliseconds = (intPart * 1000) + (fractPart * 1000) / 0x100000000L;
        socket.Close();
        
        /**
		 * **UTC** time
         **/
        TimeSpan timeSpan = TimeSpan.FromTicks((long)milliseconds * TimeSpan.TicksPerMillisecond);
        // Seconds count from the start of 1900, and the fraction is a share of 2^32, so 0x80000000
        // adds 500 ms.
        DateTime networkDateTime = (new DateTime(1900, 1, 1)).Add(timeSpan);
        
        /**
		 * **UTC+TZ** time
         **/
        TimeSpan tzInfo = TimeZone.CurrentTimeZone.GetUtcOffset(networkDateTime);
        // Adds this machine's UTC offset, so result is local time rather than UTC.
        networkDateTime = networkDateTime.Add(tzInfo);
        
        result = networkDateTime;
    }
}
