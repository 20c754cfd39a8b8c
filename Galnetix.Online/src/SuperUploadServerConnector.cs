/*
 * Uploads a stream to a line-based TCP upload server. The server's replies start with "+OK:" or
 * "-ERR:". UploadStream drives the exchange. It creates a server-side task once per
 * VideoUploadResult, then loops: it asks for status, requests the next segment's offset and size,
 * and sends those bytes. Finally it asks for the result URL. Send, Receive and Connect each turn
 * an asynchronous socket call into a blocking one through the shared _clientDone event, so calls
 * on one instance must not overlap. Between steps, the caller's pause event and the static exit
 * event can suspend the upload or abort it.
 */
namespace Galnetix.Online
{
    using System;
    using System.Globalization;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using Galnetix.Online.EventArguments;

    public class SuperUploadServerConnector:IDisposable
    {
        private const int TIMEOUT_MILLISECONDS = 15 * 60 * 1000;
        private const int SEND_LARGE_DATA_TIMEOUT_MILLISECONDS = 15 * 60 * 1000;
        private const int MAX_RECEIVE_BUFFER_SIZE = 1024;
        private const string SuccessId = "Success";
        const uint maxRetryTimes = 3;
        /// <summary>
        /// Static, so setting it stops uploads on every instance at their next pause check.
        /// </summary>
        public static ManualResetEvent ExitApplicationEvent = new ManualResetEvent(false);
        private Socket _socket;
        /// <summary>
        /// Shared by Connect, both Send overloads and Receive; each resets it, starts its operation
        /// and waits for the completion handler to set it.
        /// </summary>
        private ManualResetEvent _clientDone = new ManualResetEvent(false);
        private ManualResetEvent _pauseEvent;
        /// <summary>
        /// Parses replies like "+OK: 1048576 524288 25.0 3" into Offset 1048576, SegmentSize 524288
        /// and Percent 25.0; the trailing LeftSegment group is optional.
        /// </summary>
        static Regex splitRegx = new Regex(@"\+OK:\s*(?<Offset>\d+)\s+(?<SegmentSize>\d+)\s+(?<Percent>\d+\.?\d*)\s+(?<LeftSegment>\d+)?");

        /// <summary>
        /// Replaces any current socket with a new IPv4 TCP connection and blocks up to 15 minutes.
        /// Returns the SocketError name, "Success" on success, or an empty string if nothing
        /// completed in time.
        /// </summary>
        private string Connect(String hostName, Int32 portNumber)
        {
            var response = string.Empty;
            var hostEndPoint = new DnsEndPoint(hostName, portNumber);
            Close();
            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            var socketEventArg = new SocketAsyncEventArgs { RemoteEndPoint = hostEndPoint };
            EventHandler<SocketAsyncEventArgs> completed;
            socketEventArg.Completed += completed = (s, e) =>
            {
                response = e.SocketError.ToString();
                _clientDone.Set();
            };
            _clientDone.Reset();
            // A false return means the operation finished synchronously and Completed will not
            // fire, so the handler is invoked directly to set the result and release the wait.
            if (!_socket.ConnectAsync(socketEventArg)) completed(_socket, socketEventArg);
            _clientDone.WaitOne(TIMEOUT_MILLISECONDS);
            return response;
        }

        static readonly byte[] endOfSegArray = new byte[] { 0x0d, 0x0a };

        /// <summary>
        /// Returns the server's URL text with successIndicator true on success. It returns a
        /// failure message on a failed step, and an empty string when paused-then-exited or given
        /// no record or pause event. Progress goes to notifyChange on a 0–100 scale.
        /// </summary>
        public string UploadStream(VideoUploadResult progressRecorded, string hostName, int portNumber, System.IO.Stream videoStream, string uploadFileID, out bool successIndicator, Action<double> notifyChange)
        {
            successIndicator = false;
            if (progressRecorded == null || progressRecorded.PauseEvent == null) return string.Empty;
            this._pauseEvent = progressRecorded.PauseEvent;
            // Blocks here while the caller's pause event is unset; false means the exit event
            // fired.
            if (!this.PollPauseStatus())
                return string.Empty;

            if (Connect(hostName, portNumber) != SuccessId)
                return "创建socket 连接失败";

            string response = null;
            // UploadTaskAllocated persists in the caller's record, so a resumed upload skips
            // "create"; PollStatus clears it when the server no longer knows the task.
            if (!progressRecorded.UploadTaskAllocated)
            {
                var fileSize = videoStream.Length.ToString();
                // The token is the first 16 characters of the MD5 hash string of id, fixed text
                // and size, so the server can check it from the same inputs.
                var passwordS = MD5Core.GetHashString(uploadFileID + @"youkuloader" + fileSize).Substring(0, 16);

                var requestStringBuilder = new StringBuilder();
                requestStringBuilder.Append("create ");
                requestStringBuilder.Append(uploadFileID);
                requestStringBuilder.Append(' ');
                requestStringBuilder.Append(fileSize);
                requestStringBuilder.Append(" mp4 ");
                requestStringBuilder.Append(passwordS);
                requestStringBuilder.Append(" \r\n");
                var requestString = requestStringBuilder.ToString();
                // Up to three attempts; a dropped connection is reopened before the next try, and
                // the third failure returns the error message.
                for (int i = 0; i < maxRetryTimes; i++)
                {
                    if (Send(requestString) == SuccessId)
                    {
                        if ((response = Receive()).StartsWith("+OK:"))
                            break;
                    }
                    if (i + 1 >= maxRetryTimes) return "创建文件上传任务失败";

					if(_socket != null && !_socket.Connected)
					{
						Connect(hostName, portNumber);
					}
                }

                progressRecorded.UploadTaskAllocated = true;
            }
            var percent = 0d;
            videoStream.Position = 0;
            if (notifyChange != null)
            {
                // The first 15 points mark task creation; status polling fills 15 to 95.
                notifyChange(15);
            }
            // Each pass re-reads the server's percent, so after a reconnect the next segment comes
            // from the server's current offset rather than local state.
            while (PollStatus(progressRecorded, hostName, portNumber, uploadFileID, ref percent, notifyChange) && percent < 100)
            {
                if (!this.PollPauseStatus())
                    return string.Empty;
                MatchCollection matchCollection = null;
				try
				{                
		                for (int i = 0; i < maxRetryTimes; i++)
		                {
		                    if (Send("newtask " + uploadFileID + " \r\n") == SuccessId)
		                    {
		                        if ((response = Receive()).StartsWith("+OK:"))
		                            if ((matchCollection = splitRegx.Matches(response)).Count >= 1)
		                                break;
		                    }
		                    if (i + 1 >= maxRetryTimes) return "创建上传分片任务失败";
		
							if(_socket != null && !_socket.Connected)
							{
								Connect(hostName, portNumber);
							}
		                }

		                var offset = long.Parse(matchCollection[0].Groups["Offset"].Value);
		                var segmentSize = int.Parse(matchCollection[0].Groups["SegmentSize"].Value);
		                var tempPercent = double.Parse(matchCollection[0].Groups["Percent"].Value, CultureInfo.InvariantCulture);

		                // The server may report completion here even when the status reply said
		                // less than 100.
		                if (tempPercent >= 100)
		                {
		                    percent = tempPercent;
		                    break;
		                }
		                videoStream.Position = offset;
		                // Clamps the final segment: with length 1000, offset 900 and segment 512,
		                // only 100 bytes are read. An offset past the end yields 0, which fails
		                // the read check below.
		                var remainingLength = Math.Max(0L, videoStream.Length - offset);
		                if (segmentSize > remainingLength)
		                    segmentSize = (int)remainingLength;
		                var buffer = new byte[segmentSize];
		                var bytesLength = videoStream.Read(buffer, 0, segmentSize);
		                // Short-circuits in order: an empty read, a failed data send, a failed
		                // CRLF terminator or a non-OK acknowledgement each enter the failure
		                // branch.
		                if (bytesLength < 1 || Send(buffer, bytesLength) != SuccessId || Send("\r\n") != SuccessId || !(response = Receive()).StartsWith("+OK:"))
		                {
		                    // An aborted operation or lost connection is retried by reconnecting
		                    // and looping. Any other failure ends the upload.
		                    if (response == SocketError.OperationAborted.ToString() || (_socket != null && !_socket.Connected))
		                    {
		                        if(_socket != null && !_socket.Connected)
		                        {
		                            Connect(hostName, portNumber);
		                        }
		                    }
		                    else
		                    {
		                        return "上传分片任务失败";
		                    }
		                }
				}
				catch (Exception ex)
				{
					// Parse errors on the segment reply, and stream or socket exceptions, surface
					// as the returned message.
					return ex.Message;
				}

                
            }

            // Reached when PollStatus returned false, from a lost task, a failed status request or
            // an unparsable percent.
            if (percent < 100)
                return "上传分片任务失败";

            for (int i = 0; i < maxRetryTimes; i++)
            {
                if (Send("url " + uploadFileID + " \r\n") == SuccessId)
                {
                    if ((response = Receive()).StartsWith("+OK:"))
                        break;
                }
                if (i + 1 >= maxRetryTimes) return "确认结束失败";
                           
				if(_socket != null && !_socket.Connected)
				{
					Connect(hostName, portNumber);
				}
            }
            if (notifyChange != null)
            {
                notifyChange(100);
            }
            successIndicator = true;
            // Drops the four-character "+OK:" prefix.
            return response.Substring(4).Trim();
        }

        /// <summary>
        /// Waits indefinitely while paused, then checks the exit event without blocking; on exit it
        /// closes the socket, so later sends report "Socket is not initialized".
        /// </summary>
        private bool PollPauseStatus()
        {
            this._pauseEvent.WaitOne();
            if (SuperUploadServerConnector.ExitApplicationEvent.WaitOne(0)) //强制退出指示
            {
                Close();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends "status" and stores the parsed percent. Returns false when the request fails three
        /// times or the number cannot be parsed. It also returns false on error 101, which clears
        /// UploadTaskAllocated so the next UploadStream call recreates the task.
        /// </summary>
        private bool PollStatus(VideoUploadResult progressRecorded, string hostName, int portNumber, string uploadFileID, ref double percent, Action<double> notifyChange)
        {
            string response = string.Empty;
            for (int i = 0; i < maxRetryTimes; i++)
            {
                if (Send("status " + uploadFileID + " \r\n") == SuccessId)
                {
                    if ((response = Receive()).StartsWith("+OK:"))
                        break;
                }
                if (response.StartsWith("-ERR: 101 "))
                {
                    progressRecorded.UploadTaskAllocated = false;
                    return false;
                }
                if (i + 1 >= maxRetryTimes) return false;
					
				if(_socket != null && !_socket.Connected)
				{
					Connect(hostName, portNumber);
				}
            }
            double outPercent;
            if (double.TryParse(response.Substring(4), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out outPercent))
            {
                percent = outPercent;
                if (notifyChange != null)
                {
                    // Maps server percent into 15–95; 50 percent reports 55.
                    notifyChange(15 + 80 * percent / 100);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends the UTF-8 bytes of the text and returns the SocketError name, or "Operation
        /// Timeout" when no completion arrives within the wait.
        /// </summary>
        private string Send(string data)
        {
            var response = "Operation Timeout";
            if (_socket != null)
            {
                var socketEventArg = new SocketAsyncEventArgs { RemoteEndPoint = _socket.RemoteEndPoint, UserToken = null };
                EventHandler<SocketAsyncEventArgs> completed;
                socketEventArg.Completed += completed = (s, e) =>
                {
                    response = e.SocketError.ToString();
                    _clientDone.Set();
                };
                var buffer = Encoding.UTF8.GetBytes(data);

                socketEventArg.SetBuffer(buffer, 0, buffer.Length);

                _clientDone.Reset();
                if (!_socket.SendAsync(socketEventArg)) completed(_socket, socketEventArg);
                _clientDone.WaitOne(SEND_LARGE_DATA_TIMEOUT_MILLISECONDS);
            }
            else
            {
                response = "Socket is not initialized";
            }
            return response;
        }

        /// <summary>
        /// Sends the first bytesLength bytes of data, with the same result strings as the text
        /// overload.
        /// </summary>
        private string Send(byte[] data, int bytesLength)
        {
            var response = "Operation Timeout";
            if (_socket != null)
            {
                var socketEventArg = new SocketAsyncEventArgs { RemoteEndPoint = _socket.RemoteEndPoint, UserToken = null };
                EventHandler<SocketAsyncEventArgs> completed;
                socketEventArg.Completed += completed = (s, e) =>
                {
                    response = e.SocketError.ToString();
                    _clientDone.Set();
                };

                socketEventArg.SetBuffer(data, 0, bytesLength);

                _clientDone.Reset();
                if (!_socket.SendAsync(socketEventArg)) completed(_socket, socketEventArg);
                _clientDone.WaitOne(SEND_LARGE_DATA_TIMEOUT_MILLISECONDS);
            }
            else
            {
                response = "Socket is not initialized";
            }
            return response;

        }

        /// <summary>
        /// Performs one receive of at most 1024 bytes, decodes it as UTF-8 and strips NUL
        /// characters. On failure it returns the SocketError name.
        /// </summary>
        private string Receive()
        {
            var response = "Operation Timeout";
            if (_socket != null)
            {
                var socketEventArg = new SocketAsyncEventArgs { RemoteEndPoint = _socket.RemoteEndPoint };
                socketEventArg.SetBuffer(new byte[MAX_RECEIVE_BUFFER_SIZE], 0, MAX_RECEIVE_BUFFER_SIZE);
                EventHandler<SocketAsyncEventArgs> completed;
                socketEventArg.Completed += completed = (s, e) =>
                {
                    if (e.SocketError == SocketError.Success)
                    {
                        response = Encoding.UTF8.GetString(e.Buffer, e.Offset, e.BytesTransferred);
                        response = response.Trim('\0');
                    }
                    else
                    {
                        response = e.SocketError.ToString();
                    }
                    _clientDone.Set();
                };
                _clientDone.Reset();
                if (!_socket.ReceiveAsync(socketEventArg)) completed(_socket, socketEventArg);
                _clientDone.WaitOne(TIMEOUT_MILLISECONDS);
                // Lets a pause or exit take effect after every reply. Its result is ignored here,
                // but an exit has already closed the socket.
                this.PollPauseStatus();
            }
            else
            {
                response = "Socket is not initialized";
            }
            return response;
        }

        /// <summary>
        /// Safe to call repeatedly; nulling the field makes later Send and Receive calls return
        /// "Socket is not initialized".
        /// </summary>
        public void Close()
        {
            if (_socket != null)
            {
                _socket.Close();
                _socket = null;
            }
        }

        public void Dispose()
        {
            Close();
        }
    }
}
