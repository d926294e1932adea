/*
 * Downloads one HTTP resource over a raw TCP connection on port 80 and writes its body to a file.
 * CreateSocket opens the connection. FileDownloadStart sends a GET with keep-alive headers, reads
 * the reply header one character at a time, requires status 200, takes Content-Length and
 * Connection from it, creates the file and starts the first asynchronous read. ReadCallback writes
 * each chunk, updates Progress and chains reads until Content-Length bytes have arrived, then
 * calls Reset and sets IsSuccess. The socket stays open for the next call unless the server asked
 * to close or an error occurred.
 */
using System;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using UnityEngine;
using System.IO;

namespace Downloader
{
    public class NetworkStreamDownloader
    {
        /// <summary>
        /// Upper bound for the read buffer; the buffer is min(Content-Length, 8192), so a 3000-byte
        /// body gets a 3000-byte buffer.
        /// </summary>
        private const uint ReadChunkSize = 8192;

        /// <summary>
        /// Set from the reply's Content-Length and compared with _bytesDownloaded to decide when
        /// the body is complete; both are zeroed at the start of each download.
        /// </summary>
        private uint _contentLength;
        private int _bytesDownloaded;
        private byte[] _buffer;

        public float Progress { get; set; } // progress of downloading progress
        public string Host { get; set; } // Host Name

        private NetworkStream networkStream; // Socket Class의 데이터를 Read/Write 하기 위한 Class
        private FileStream fileStream; // Data를 File로 저장하기 위한 Class
        private Socket clientSocket; // Socket Communication Class
        public string Error { get; set; } // File DownloadStart 함수 진행 도중 오류가 발생한 경우 오류 문자열이 들어 있다.
        public bool IsSuccess { get; set; }

        /// <summary>
        /// Reset closes the socket only when this is true, so a connection whose server did not say
        /// "close" survives Reset and is reused by the next FileDownloadStart.
        /// </summary>
        private bool isCloseSocket; // 다운로드 받는 파일을 처리한후 Socket을 종료 시켜도 되는지 알기 위한 변수

        public NetworkStreamDownloader()
        {
            Error = string.Empty;
            IsSuccess = false;
        }

        /// <summary>
        /// Called both after a finished download and after a failure: closes the socket only if
        /// flagged, then flushes and closes the output file and drops the buffer.
        /// </summary>
        public void Reset()
        {
            if (isCloseSocket)
                CloseSocket();

            if (fileStream != null)
            {
                fileStream.Flush();
                fileStream.Close();
                fileStream = null;
            }

            if (_buffer != null)
            {
                _buffer = null;
            }
        }

        /// <summary>
        /// Always connects IPv4 TCP to port 80, whatever port or scheme the URL names. On failure
        /// Error is set and networkStream stays null, which FileDownloadStart checks.
        /// </summary>
        public void CreateSocket(string url)
        {
            isCloseSocket = false;

            // A malformed url throws here, outside the try, so the exception reaches the caller.
            Uri uri = new Uri(url);
            Host = uri.Host; // 다운로드 파일을 서비스하는 Server Host Name

            clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                clientSocket.Connect(Host, 80);
                networkStream = new NetworkStream(clientSocket);
            }
            catch (Exception e)
            {
                Error = e.Message;
                CloseSocket();
            }
        }

        /// <summary>
        /// Each field is null-checked and cleared, so calling this more than once is harmless.
        /// </summary>
        public void CloseSocket()
        {
            if (networkStream != null)
            {
                networkStream.Close();
                networkStream = null;
            }
            if (clientSocket != null)
            {
                clientSocket.Close();
                clientSocket = null;
            }
        }

        // params
        //  url : 파일을 다운로드 받을 경로(HTTP) - Host Name을 포함하여야 한다. http://... 으로 시작하여야 한다.
        //  fileName : 다운로드 받은 파일을 저장할 FileName
        public float readbyteArg { get { return (float)readbytes / (float)readcount; } }
        /// <summary>
        /// readbytes and readcount add up over every download and are not reset here; readbyteArg
        /// is their ratio, e.g. 20000 bytes over 3 reads gives about 6666.7.
        /// </summary>
        int readbytes = 0;
        int readcount = 0;
        /// <summary>
        /// Returns true once the first read is queued; completion is asynchronous and is signalled
        /// by IsSuccess, or by Error on failure.
        /// </summary>
        public bool FileDownloadStart(string url, string fileName)
        {
            IsSuccess = false;

            // An existing connection is reused; a new one is made only when none is open.
            if (clientSocket == null)
                CreateSocket(url);

            _contentLength = 0;
            _bytesDownloaded = 0;

            if (networkStream == null)
                return false;

            string file = url.Substring(url.IndexOf(Host) + Host.Length);
            string file_request = "GET " + file.Replace(" ", "%20") + " HTTP/1.1\r\n";
            file_request += "Host: " + Host + "\r\n";
            file_request += "User-Agent: undefined\r\n";
            file_request += "Keep-Alive: timeout=5, max=100\r\n";
            file_request += "Connection: Keep-Alive\r\n";
            file_request += "\r\n";
            try
            {
                byte[] header = System.Text.Encoding.Default.GetBytes(file_request);
                networkStream.Write(header, 0, header.Length);
            }
            catch (Exception e)
            {
                Error = e.Message;
                return false;
            }

            // 데이터 읽기를 위한 스트림을 생성한다.
            try
            {
                // The reader is never disposed, because disposing a BinaryReader closes the
                // network stream underneath it.
                BinaryReader reader = new BinaryReader(networkStream, System.Text.Encoding.Default);
                string recived = string.Empty;
                string line = string.Empty;
                // Each line is read up to CR, then the following LF is consumed; the loop stops at
                // the empty line that ends the header, leaving the stream at the first body byte.
                do
                {
                    line = string.Empty;
                    char ch = '\0';
                    while (true)
                    {
                        ch = reader.ReadChar();
                        if (ch == '\r')
                            break;
                        line += ch;
                    }
                    ch = reader.ReadChar();

                    recived += line + "\r\n";
                } while (line.Length > 0);
                // The exception message is the status line alone, e.g. "HTTP/1.1 404 Not Found".
                if (!Regex.IsMatch(recived, @"^HTTP/\d\.\d 200\b")) // an error reply is not saved as the file
                    throw new Exception(recived.Substring(0, recived.IndexOf('\r')));
                Regex reg = new Regex(@"(?<=Content-Length:\s)\d+", RegexOptions.IgnoreCase); // Size 확인
                Regex reg2 = new Regex(@"(?<=Connection:\s)([a-z]*[a-z])", RegexOptions.IgnoreCase); // state확인
                // With no Content-Length header the parse throws, and the catch below turns the
                // download into a failure.
                _contentLength = uint.Parse(reg.Match(recived).Value);
                string state = reg2.Match(recived).Value;
                if (state == "close")
                    isCloseSocket = true;

                // Any old file of that name is removed and a new one is created for this body.
                if (File.Exists(fileName))
                    File.Delete(fileName);

                fileStream = new FileStream(fileName, FileMode.Create);

                _buffer = new byte[Math.Min(_contentLength, ReadChunkSize)];
                // NextReadCount keeps reads inside the body, so bytes of a later reply on a reused
                // connection are not consumed.
                networkStream.BeginRead(_buffer, 0, NextReadCount(), new AsyncCallback(ReadCallback), null);
            }
            catch (Exception e)
            {
                Error = e.Message;
                isCloseSocket = true; // a socket that may hold unread data is not reused
                Reset();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs as each read completes; EndRead gives how many bytes actually arrived.
        /// </summary>
        private void ReadCallback(IAsyncResult result)
        {
            // chunksize만큼 읽어들였음, length가 실제 읽은 크기가 됨, 0이면 더 이상 읽을 게 없음
            try
            {
                int received = networkStream.EndRead(result);
                if (received == 0 && _bytesDownloaded < _contentLength) // the connection ended before the whole body
                    throw new EndOfStreamException();
                fileStream.Write(_buffer, 0, received);
                _bytesDownloaded += received;
                readbytes += received;
                readcount++;
            }
            catch (Exception e)
            {
                Error = e.Message;
                isCloseSocket = true; // a socket that may hold unread data is not reused
                Reset();
                return;
            }

            // E.g. 4096 of 10000 bytes gives 0.4096.
            Progress = (float)_bytesDownloaded / (float)_contentLength;

            if (_bytesDownloaded < _contentLength)
            {
                networkStream.BeginRead(_buffer, 0, NextReadCount(),
                    new AsyncCallback(ReadCallback), null);
            }
            else
            {
                // Reset runs before IsSuccess is set, so the file is already closed when a poller
                // sees success.
                Reset();
                IsSuccess = true;
            }
        }

        /// <summary>
        /// Remaining body bytes capped at the buffer length, e.g. buffer 8192, length 10000, 8192
        /// done gives 1808. The long casts keep the subtraction from wrapping as uint.
        /// </summary>
        private int NextReadCount()
        {
            return (int)Math.Min((long)_buffer.Length, (long)_contentLength - _bytesDownloaded);
        }
    }
}
