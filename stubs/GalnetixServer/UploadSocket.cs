// Replacement of the Galnetix upload server's socket: the line protocol that the client's
// SuperUploadServerConnector speaks on port 80 of the host that init names (create, status,
// newtask and the segment's bytes, url). It listens on a loopback address and fills the files
// that genFileID gave out; the finish call turns a whole file into a video.
namespace GalnetixServer
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading.Tasks;

    public sealed class UploadSocket : IDisposable
    {
        /// <summary>The most bytes one segment carries.</summary>
        private const int SegmentSize = 65536;

        private readonly Catalogue catalogue;

        private readonly TcpListener listener;

        /// <summary>Listens on port 80 of the given address, or with none given, of the first free one from 127.0.0.2 on, so that each server has its own.</summary>
        public UploadSocket(Catalogue catalogue, string host)
        {
            this.catalogue = catalogue;
            for (int n = 2; listener == null; n++)
            {
                var candidate = new TcpListener(IPAddress.Parse(host ?? "127.0." + (n >> 8) + "." + (n & 255)), 80);
                try
                {
                    candidate.Start();
                    listener = candidate;
                }
                catch (SocketException e) when (host == null && e.SocketErrorCode == SocketError.AddressAlreadyInUse)
                {
                }
            }

            Host = ((IPEndPoint)listener.LocalEndpoint).Address.ToString();
            Accept();
        }

        /// <summary>The address the client is sent to (init) and that it reports back (url, finish).</summary>
        public string Host { get; private set; }

        public void Dispose()
        {
            listener.Stop();
        }

        private async void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = await listener.AcceptTcpClientAsync();
                    _ = Task.Run(() => Serve(client));
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                // Stopped.
            }
        }

        /// <summary>One connection: a command a line, one reply each; after newtask, the segment's bytes and CRLF, then one reply. Idle connections stay open (the user may pause).</summary>
        private void Serve(TcpClient client)
        {
            using (client)
            {
                client.NoDelay = true;
                NetworkStream stream = client.GetStream();
                try
                {
                    string line;
                    while ((line = ReadLine(stream)) != null)
                    {
                        UploadFile file;
                        int offset, length;
                        Write(stream, Answer(line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries), out file, out offset, out length));
                        if (length > 0)
                        {
                            byte[] segment = new byte[length + 2];
                            stream.ReadExactly(segment);
                            lock (catalogue)
                            {
                                // Taken only whole, in order and once, so a broken link costs at most this segment.
                                bool taken = file.Received == offset && segment[length] == '\r' && segment[length + 1] == '\n';
                                if (taken)
                                {
                                    Array.Copy(segment, 0, file.Data, offset, length);
                                    file.Received += length;
                                }

                                line = taken ? "+OK: " + Percent(file) : "-ERR: 105 segment not taken";
                            }

                            Write(stream, line);
                        }
                    }
                }
                catch (Exception e) when (e is IOException || e is SocketException)
                {
                    // The client went away; its file keeps what came whole.
                }
            }
        }

        /// <summary>The reply to a command; for newtask, also the segment that is to follow (length 0 for none).</summary>
        private string Answer(string[] words, out UploadFile file, out int offset, out int length)
        {
            offset = length = 0;
            lock (catalogue)
            {
                if (words.Length < 2 || !catalogue.UploadFiles.TryGetValue(words[1], out file))
                {
                    file = null;
                    return words.Length > 0 && words[0] == "create" ? "-ERR: 102 no such file id" : "-ERR: 101 no such task";
                }

                int size;
                if (words[0] == "create")
                {
                    if (words.Length < 3 || !int.TryParse(words[2], out size) || size < 1)
                    {
                        return "-ERR: 103 bad size";
                    }

                    if (file.Data == null || file.Data.Length != size)
                    {
                        file.Data = new byte[size];
                        file.Received = 0;
                    }

                    return "+OK: created";
                }

                if (file.Data == null)
                {
                    return "-ERR: 101 no such task";
                }

                switch (words[0])
                {
                    case "status":
                        return "+OK: " + Percent(file);
                    case "newtask":
                        offset = file.Received;
                        length = Math.Min(SegmentSize, file.Data.Length - offset);
                        return "+OK: " + offset + " " + length + " " + Percent(file) + " " + ((file.Data.Length - offset + SegmentSize - 1) / SegmentSize);
                    case "url":
                        return file.Received == file.Data.Length ? "+OK: " + Host : "-ERR: 104 not complete";
                    default:
                        return "-ERR: 100 unknown command";
                }
            }
        }

        /// <summary>Whole percent received: 100 only when every byte is in.</summary>
        private static long Percent(UploadFile file)
        {
            return file.Received * 100L / file.Data.Length;
        }

        private static string ReadLine(Stream stream)
        {
            var line = new MemoryStream();
            int b;
            while ((b = stream.ReadByte()) != '\n')
            {
                if (b < 0)
                {
                    return line.Length == 0 ? null : throw new IOException("cut short");
                }

                line.WriteByte((byte)b);
            }

            return Encoding.UTF8.GetString(line.ToArray());
        }

        private static void Write(Stream stream, string reply)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(reply + "\r\n");
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
