/*
 * Keeps one WebSocket4Net connection to the game server, sends JSON packets tagged with a request
 * id, and hands each reply to that request's callback on the Unity main thread. Create rebuilds
 * the socket with the Http component's cookies and headers and attaches the caller's open, close
 * and error handlers. Connect opens it and waits out the Connecting state. Every Send variant
 * reconnects a closed socket and then runs Process, which registers an Event under a new id in
 * eventDic, sends, and can wait frame by frame for the reply. messageReceive1 gathers successful
 * payloads for that id and, on the packet that ends the request, queues an Ack that Update
 * invokes. Awake must run before any send, because it creates the locks, the dictionary and the
 * queues.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

using UnityEngine;

using WebSocket4Net;
using Pathfinding.Serialization.JsonFx;
using SuperSocket.ClientEngine;

namespace Module
{
    /// <summary>
    /// WebSocket 통신 모듈
    /// </summary>
    public class WebSocket : MonoBehaviour
    {
        /// <summary>
        /// Set to true in Create when the Http cookie list holds a key equal to the session name.
        /// Connect calls Create only while this is false, so after a session cookie has been seen,
        /// later connects reuse the current socket and its handlers.
        /// </summary>
        private bool certCreateSocket;

        //접속 url
        private string webSocketUrl_loadvalance = "ws://game-lb.example:8080/elhaz/e/0";
        /// <summary>
        /// The constructor uses this initializer value. Create reads whatever value the field holds
        /// at the time of the call.
        /// </summary>
        public string webSocketUrl = "ws://game-lb.example:8080/elhaz/e/0";

        /// <summary>
        /// Passed as the WebSocket sub-protocol each time a Socket is constructed.
        /// </summary>
        public string subProtocol = "elhaz";

        //패킷 요청 이후 타임아웃 시간(단위 초)
        public int requestTimeoutSecond = 5;

        //로그 출력용
        public bool log = true;

        //소켓 객체
        private Socket socket;

        //패킷 처리 상태
        private TransferState transferState = TransferState.READY;
        /// <summary>
        /// Process moves the state READY -&gt; SENDING -&gt; RECEIVING. messageReceive1 returns it
        /// to READY, and transferErrorEvent sets ERROR. While the state is ERROR, Process sends
        /// nothing, until Connect resets it to READY.
        /// </summary>
        public enum TransferState
        {
            READY = 1,      //대기
            SENDING = 2,    //송신중
            RECEIVING = 3,  //수신중
            ERROR = 4,      //에러
            COMPLETE = 5,   //완료
        }

        /// <summary>
        /// Http component on the same GameObject, looked up lazily in Create. It supplies the
        /// cookies, the headers and the session name used for the handshake.
        /// </summary>
        public Http http;


        //커넥션 이벤트 등록
        public OpenedEvent openEvent;
        /// <summary>
        /// Handlers stored by Create. The Send methods pass them back to Connect when they find the
        /// socket closed.
        /// </summary>
        public ClosedEvent closeEvent;

        //colleback 처리용 이벤트
        public CallbackEvent callbackEvent;
        public MessageReceivedEvent messageReceivedEvent;

        //각종 이벤트
        public ErrorEvent errorEvent;
        /// <summary>
        /// Guards eventDic and requestNextUniqueID. Process and the socket's receive callback both
        /// touch them.
        /// </summary>
        private object eventDicLock;
        /// <summary>
        /// Pending requests keyed by the "_UI" id string. An entry lives from Process until a reply
        /// for that id arrives with the e flag set. A request that timed out stays here, so a late
        /// reply still triggers its callback.
        /// </summary>
        private Dictionary<string, Event> eventDic;
        /// <summary>
        /// Incremented before use, so the first id sent is "1". Only Awake resets it.
        /// </summary>
        private int requestNextUniqueID;

        /// <summary>
        /// 콜백 처리 큐
        /// </summary>
        public class Ack
        {
            /// <summary>
            /// Invoked by Update with resultJson. That is the only place callbacks run.
            /// </summary>
            public CallbackEvent callBackEvent;
            public string resultJson;
        }

        /// <summary>
        /// Guards ackQueue only.
        /// </summary>
        private object ackQueueLock;
        private Queue<Ack> ackQueue;
        /// <summary>
        /// Touched only inside Update. Callbacks therefore run after the lock is released, so a
        /// callback never runs while ackQueueLock is held.
        /// </summary>
        private Queue<Ack> ackOutputQueue;//콜백 출력 큐(프롬프팅 처리)

        //콜백용 파라미터 합성
        private StringBuilder ackParamBuilder;

        private float accum;
        private int frames;
        private float timeleft;

        /// <summary>
        /// Builds a socket with no cookies at construction, so socket, GetState and Send have an
        /// object to work with before Create replaces it.
        /// </summary>
        public WebSocket()
        {
            //소켓 최초 생성 (socket io라서 브라우져 재접속하면 다시 타이밍에 대한 문제 해결 ))
            socket = new Socket(webSocketUrl, subProtocol);
        }

        private void Awake()
        {
            int IsCheck = PlayerPrefs.GetInt("ServerType", 99);

            eventDicLock = new object();
            eventDic = new Dictionary<string, WebSocket.Event>();

            ackQueueLock = new object();
            ackQueue = new Queue<WebSocket.Ack>();
            ackOutputQueue = new Queue<WebSocket.Ack>();

            // Request ids restart from 1 each time the component awakes.
            requestNextUniqueID = 0;

            // Reused to join several reply payloads into one string. It is only touched while
            // ackQueueLock is held, since messageReceive1 can run outside the main thread.
            ackParamBuilder = new System.Text.StringBuilder(1024 * 1024);
        }

        /// <summary>
        /// 소켓 생성
        /// </summary>
        /// <param name="connectEvent"></param>
        public void Create(OpenedEvent connectEvent, ClosedEvent disconnectEvent, ErrorEvent serverErrorEvent)
        {
            // Any exception during lookup or construction is swallowed, and the socket built so
            // far is kept.
            try
            {
                //아직 소켓 객체 생성 전이면
                if (http == null)
                {
                    // Looked up once and cached. Later calls reuse it.
                    http = gameObject.GetComponent<Http>();
                }
                if (http == null)
                {
                    // Without an Http component the existing socket is kept as it is.
                    return;
                }
                // A cookie whose key matches the session name marks the socket as built with a
                // session, which stops Connect from rebuilding it.
                if (http.GetCookie().Count > 0)
                {
                    foreach (KeyValuePair<string, string> item in http.GetCookie())
                    {
                        if (http.GetSessionName().Equals(item.Key))
                        {
                            certCreateSocket = true;
                        }
                    }
                }

                //소켓이 생성되어 있다면 지우자
                if (socket != null)
                {
                    socket = null;
                }
                // Rebuilt with the Http cookies and headers so the WebSocket handshake carries the
                // session.
                socket = new Socket(webSocketUrl, subProtocol, http.GetCookie(), http.GetHeader());

                //연결 이벤트
                if (openEvent != null)
                {
                    socket.Opened -= openEvent.Invoke;
                }
                if (closeEvent != null)
                {
                    socket.Closed -= closeEvent.Invoke;
                }
                if (errorEvent != null)
                {
                    socket.Error -= errorEvent.Invoke;
                }

                // A caller handler replaces the stored one only when it is non-null. A null
                // argument leaves the new socket without that kind of caller handler.
                if (connectEvent != null)
                {
                    openEvent = connectEvent;
                    socket.Opened += openEvent.Invoke;
                }

                if (disconnectEvent != null)
                {
                    closeEvent = disconnectEvent;
                    socket.Closed += closeEvent.Invoke;
                }

                if (serverErrorEvent != null)
                {
                    errorEvent = serverErrorEvent;
                    socket.Error += errorEvent.Invoke;
                }

                // The internal receive and error handlers are attached to each newly built socket.
                // The internal error handler is added after the caller's error handler.
                socket.MessageReceived += new EventHandler<MessageReceivedEventArgs>(messageReceive1);
                socket.Error += new EventHandler<ErrorEventArgs>(transferErrorEvent);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 소켓 상태 리턴
        /// </summary>
        /// <returns></returns>
        public WebSocketState GetState()
        {
            // Reads the current socket. Before Create this is the one built in the constructor.
            return socket.State;
        }

        /// <summary>
        /// 접속
        /// </summary>
        /// <param name="connectEvent"></param>
        /// <returns></returns>
        public IEnumerator Connect(OpenedEvent connectEvent, ClosedEvent disconnectEvent, ErrorEvent errorEvent)
        {
            //생성전이라면 
            if (!certCreateSocket)
            {
                // Rebuilds only while no session cookie has been seen. Once one has, the socket
                // and handlers set up earlier are reused.
                Create(connectEvent, disconnectEvent, errorEvent);
            }

            // Open is skipped when the socket is already open, so repeated calls do not reopen it.
            if (socket.State != WebSocketState.Open)
            {
                try
                {
                    socket.Open();
                    // Clears an earlier ERROR so Process will send again. This only happens on the
                    // path where Open did not throw.
                    transferState = TransferState.READY;
                }
                catch (Exception e)
                {
                    // A failed Open is only logged. Connecting still runs and returns as soon as
                    // the state is no longer Connecting.
                    UnityEngine.Debug.Log("WebSocket:Connect: " + e.Message);
                }
            }
            // The caller's coroutine resumes only after the handshake has finished or failed.
            yield return StartCoroutine(Connecting());
        }

        /// <summary>
        /// 접속종료 
        /// </summary>
        /// <returns></returns>
        public IEnumerator Disconnect()
        {
            // Disconnecting then waits frame by frame while the state is Closing.
            socket.Close("Disconnect");
            yield return StartCoroutine(Disconnecting());
        }

        /// <summary>
        /// 패킷 전송
        /// </summary>
        /// <param name="packet"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public IEnumerator Send(PacketData packet)
        {
            // Only the Closed state triggers a reconnect. Connecting or Closing sockets go
            // straight to Process.
            if (socket.State == WebSocketState.Closed)
            {
                yield return StartCoroutine(Connect(openEvent, closeEvent, errorEvent));
            }

            // Waits for the reply even though there is no callback, so the caller resumes after
            // the reply, a timeout or an error.
            yield return StartCoroutine(Process(packet, null, true));

        }

        /// <summary>
        /// 패킷전송 + 콜백 요청
        /// </summary>
        /// <param name="packet"></param>
        /// <param name="userCallbackEvent"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public IEnumerator Send(PacketData packet, CallbackEvent userCallbackEvent)
        {
            if (socket.State == WebSocketState.Closed)
            {
                yield return StartCoroutine(Connect(openEvent, closeEvent, errorEvent));
            }

            yield return StartCoroutine(Process(packet, userCallbackEvent, true));
        }

        /// <summary>
        /// Like Send with a callback, but Process returns right after sending. The callback still
        /// runs from Update when the reply arrives.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public IEnumerator SendNoWait(PacketData packet, CallbackEvent userCallbackEvent)
        {
            if (socket.State == WebSocketState.Closed)
            {
                yield return StartCoroutine(Connect(openEvent, closeEvent, errorEvent));
            }

            yield return StartCoroutine(Process(packet, userCallbackEvent, false));
        }

        /// <summary>
        /// 패킷전송 + 콜백 요청
        /// </summary>
        /// <param name="packet"></param>
        /// <param name="userCallbackEvent"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public IEnumerator Send(PacketData packet, CallbackEvent userCallbackEvent, bool isWait)
        {
            // Same flow as the other overloads, with the caller choosing whether Process waits.
            if (GetState() == WebSocketState.Closed)
            {
                yield return StartCoroutine(Connect(openEvent, closeEvent, errorEvent));
            }

            yield return StartCoroutine(Process(packet, userCallbackEvent, isWait));
        }


        /// <summary>
        /// 송신 처리
        /// </summary>
        /// <param name="packet"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public IEnumerator Process(PacketData packet, CallbackEvent userCallbackEvent, bool isWait)
        {
            // In the ERROR state no packet is sent and no Event is registered, so the caller's
            // callback is never invoked.
            if (transferState == TransferState.ERROR)
            {
                yield return null;
                yield break;
            }

            transferState = TransferState.SENDING;

            string uniqueID;
            lock (eventDicLock)
            {
                // The id is taken and its entry is registered under one lock, so the reply cannot
                // look up an entry that does not exist yet.
                requestNextUniqueID++;
                uniqueID = requestNextUniqueID.ToString();
                eventDic.Add(uniqueID, new Event { uniqueID = uniqueID, recvCallbackEvent = userCallbackEvent, requestUrl = packet.r });
                // The "_UI" parameter carries the id to the server. messageReceive1 reads it back
                // to find this entry.
                packet.AddParam("_UI", requestNextUniqueID.ToString());
            }

            //패킷 전송 (응답이 전송 직후 바로 올 수 있으므로 수신 상태는 전송 전에 설정)
            transferState = TransferState.RECEIVING;
            // The packet, including the added "_UI" parameter, is serialized with JsonFx and sent
            // as one text frame.
            string json = JsonWriter.Serialize(packet);
            socket.Send(json);

            //응답시 처리할 Event 개체가 들어있는지 체크
            bool isFind = true;
            // Counted in frames, not seconds. With 5 seconds the limit is 500, and because the
            // test is i++ <= 500 the loop runs at most 501 frames, about 8.4 s at 60 fps.
            int limit = requestTimeoutSecond * 100;
            int i = 0;
            // Stops when the reply removes the entry, when isWait is false, on ERROR, when the
            // socket is no longer open, or at the frame limit. The iterator body runs lazily one
            // step per frame, so the Synchronized attribute covers only creating the iterator, not
            // these steps.
            while (isFind && isWait && transferState != TransferState.ERROR && socket.State == WebSocketState.Open && i++ <= limit)
            {
                lock (eventDicLock)
                {
                    // Checked once per frame. messageReceive1 removes the entry when the request
                    // ends.
                    isFind = eventDic.ContainsKey(uniqueID);
                }
                yield return null;
            }
        }

        /// <summary>
        /// 메시지 수신 이벤트
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void messageReceive1(object sender, MessageReceivedEventArgs e)
        {
            // The raw text frame is parsed into a PacketData. Its p dictionary, d payload, r and e
            // flag are read below.
            PacketData packetData = new PacketData(e.Message);

            Event eventData = null;
            string uniqueID;
            //발행된 데이터를 찾는다
            if (packetData.p.TryGetValue("_UI", out uniqueID))
            {
                lock (eventDicLock)
                {
                    // An id with no pending entry leaves eventData null. The payload is still
                    // parsed below but is not kept.
                    eventDic.TryGetValue(uniqueID, out eventData);
                }
            }
            else
            {
                //UI가 없이 넘어오는 패킷이 있음
                UnityEngine.Debug.LogError(packetData.r);
            }


            // The payload d is URL-unescaped and parsed as a JSON object. Only objects whose
            // "success" is true are stored. A parse or cast failure is ignored, and the e flag is
            // still handled afterwards.
            try
            {
                //결과값이 성공이면 데이터 완료 상태로 처리
                string result = Uri.UnescapeDataString(packetData.d.ToString());

                Dictionary<string, System.Object> dic = JsonReader.Deserialize<Dictionary<string, System.Object>>(result);
                if (dic.ContainsKey("success") && dic["success"] != null)
                {
                    if ((bool)dic["success"])
                    {
                        if (eventData != null && result != null)
                        {
                            // Payloads accumulate per request, so a request can get several data
                            // messages before the one that ends it.
                            eventData.recvData.Add(result);
                        }
                    }
                }
            }
            catch (Exception) { }



            //요청에 따른 응답을 받아야만 완료 상태로 처리
            if (packetData.e && eventData != null)
            {
                //콜백 호출 요청
                if (eventData.recvCallbackEvent != null)
                {
                    // Shared with Update, which drains ackQueue on the main thread.
                    lock (ackQueueLock)
                    {
                        string resultValues;
                        // Zero payloads give an empty string, and one payload is passed as it is.
                        // Two or more are joined into JSON array text, so {"a":1} and {"b":2}
                        // become [{"a":1},{"b":2}].
                        if (eventData.recvData.Count == 0)
                        {
                            resultValues = string.Empty;
                        }
                        else if (eventData.recvData.Count == 1)
                        {
                            resultValues = eventData.recvData[0];
                        }
                        else
                        {
                            ackParamBuilder.Length = 0;
                            bool isFirstAck = true;
                            foreach (string value in eventData.recvData)
                            {
                                if (isFirstAck)
                                {
                                    ackParamBuilder.Append("[");
                                    isFirstAck = false;
                                }
                                else
                                {
                                    ackParamBuilder.Append(",");
                                }
                                ackParamBuilder.Append(value);
                            }
                            ackParamBuilder.Append("]");
                            resultValues = ackParamBuilder.ToString();
                        }
                        ackQueue.Enqueue(new Ack { callBackEvent = eventData.recvCallbackEvent, resultJson = resultValues });
                    }
                }

                // Removing the entry ends the wait loop in Process for this id.
                lock (eventDicLock)
                {
                    eventDic.Remove(uniqueID);
                }

                // COMPLETE is overwritten at once by READY, so other code only ever sees READY
                // after a reply.
                transferState = TransferState.COMPLETE;
                transferState = TransferState.READY;
            }


        }

        /// <summary>
        /// Any socket error puts the module in ERROR, which blocks further sends until Connect
        /// resets the state.
        /// </summary>
        private void transferErrorEvent(object sender, ErrorEventArgs e)
        {
            transferState = TransferState.ERROR;
            UnityEngine.Debug.LogError("Socket server error");
        }

        /// <summary>
        /// Waits frame by frame while RECEIVING, for up to requestTimeoutSecond * 100 frames, then
        /// sets READY in every case, including when the state was ERROR.
        /// </summary>
        public IEnumerator Receiving()
        {
            //로그 회수
            int limit = requestTimeoutSecond * 100;
            int i = 0;
            while (transferState == TransferState.RECEIVING)
            {
                yield return null;
                i++;
                //타임아웃 설정
                if (i > limit)
                {
                    break;
                }
            }
            transferState = TransferState.READY;
            yield return null;
        }

        /// <summary>
        /// Returns as soon as the socket leaves Connecting. A failed open ends silently, without
        /// the success log.
        /// </summary>
        private IEnumerator Connecting()
        {
            while (socket.State == WebSocketState.Connecting)
            {
                yield return null;
            }

            if (socket.State == WebSocketState.Open)
            {
                UnityEngine.Debug.Log("Socket connected!");
            }

            yield break;
        }

        /// <summary>
        /// Used by Disconnect so the caller resumes only after the close handshake has finished.
        /// </summary>
        private IEnumerator Disconnecting()
        {
            while (socket.State == WebSocketState.Closing)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Runs each frame on the main thread. It moves all queued acks to ackOutputQueue under the
        /// lock, then invokes them outside it in arrival order.
        /// </summary>
        public void Update()
        {
            lock (ackQueueLock)
            {
                while (ackQueue.Count > 0)
                {
                    ackOutputQueue.Enqueue(ackQueue.Dequeue());
                }
            }
            while (ackOutputQueue.Count > 0)
            {
                Ack ack = ackOutputQueue.Dequeue();
                if (ack.callBackEvent != null)
                {
                    ack.callBackEvent(ack.resultJson);
                }
            }
        }

        /// <summary>
        /// Pending request record held in eventDic from Process until the reply that ends it.
        /// </summary>
        public class Event
        {
            public string requestUrl;
            public string uniqueID;
            public CallbackEvent recvCallbackEvent;
            /// <summary>
            /// Successful payloads gathered for this request across reply messages, joined when the
            /// ending packet arrives.
            /// </summary>
            public List<string> recvData = new List<string>();
        }

        /// <summary>
        /// WebSocket4Net client that enables automatic pings and routes through the system proxy
        /// when one applies.
        /// </summary>
        private class Socket : WebSocket4Net.WebSocket
        {
            public Socket(string uri, string subProtocol)
                : base(uri, subProtocol, WebSocketVersion.None)
            {
                // Pings are sent automatically at the library's interval setting of 1.
                AutoSendPingInterval = 1;
                EnableAutoSendPing = true;
                SetProxy(uri);
            }

            public Socket(string uri, string subProtocol, List<KeyValuePair<string, string>> cookies, List<KeyValuePair<string, string>> customHeaderItems)
                : base(uri, subProtocol, cookies, customHeaderItems, null, null, WebSocketVersion.None)
            {
                AutoSendPingInterval = 1;
                EnableAutoSendPing = true;
                SetProxy(uri);
            }

            //WebSocket4Net은 시스템 프록시 설정을 따르지 않으므로, 설정된 프록시가 있으면 HTTP CONNECT로 거쳐서 접속
            private void SetProxy(string uri)
            {
                Uri target = new Uri(uri.Replace("ws://", "http://").Replace("wss://", "https://"));
                System.Net.IWebProxy webProxy = System.Net.WebRequest.DefaultWebProxy;
                // With no default proxy, or when the target is bypassed, the socket connects
                // directly.
                if (webProxy == null || webProxy.IsBypassed(target))
                {
                    return;
                }
                Uri proxy = webProxy.GetProxy(target);
                // The connection is tunnelled with HTTP CONNECT through the proxy host and port
                // returned for the target.
                Proxy = new SuperSocket.ClientEngine.Proxy.HttpConnectProxy(new System.Net.DnsEndPoint(proxy.Host, proxy.Port));
            }
        }

        //delegat
        public delegate void CallbackEvent(string json);

        /// <summary>
        /// Handler signatures match the socket's Opened and Closed events, so the Invoke methods
        /// can be attached directly.
        /// </summary>
        public delegate void OpenedEvent(object sender, EventArgs e);
        public delegate void ClosedEvent(object sender, EventArgs e);


        public delegate void MessageReceivedEvent(object sender, MessageReceivedEventArgs e);

        /// <summary>
        /// Matches the socket's Error event. transferErrorEvent is attached alongside it.
        /// </summary>
        public delegate void ErrorEvent(object sender, ErrorEventArgs e);
    }
}
