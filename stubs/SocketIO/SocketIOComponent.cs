// Working replacement for the socket plug-in's component: it hands the transport on to the NuGet
// package SocketIOClient. Events arrive on other threads and are handed to the handlers in Update,
// on the game's thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace SocketIO
{
    public class SocketIOEvent
    {
        public string name;
        public JSONObject data;

        public SocketIOEvent(string name, JSONObject data)
        {
            this.name = name;
            this.data = data;
        }
    }

    public class SocketIOComponent : MonoBehaviour
    {
        public string url = "http://127.0.0.1:3000";

        SocketIOClient.SocketIO client;
        Task sending = Task.CompletedTask;
        readonly ConcurrentQueue<SocketIOEvent> received = new ConcurrentQueue<SocketIOEvent>();
        readonly Dictionary<string, List<Action<SocketIOEvent>>> handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();

        void Start()
        {
            client = new SocketIOClient.SocketIO(new Uri(url));
            client.OnAny((name, context) =>
            {
                JsonElement args = JsonDocument.Parse(context.RawText).RootElement;
                received.Enqueue(new SocketIOEvent(name, args.GetArrayLength() > 1 ? JSONObject.Parse(args[1]) : null));
                return Task.CompletedTask;
            });
            sending = client.ConnectAsync();
        }

        public void On(string ev, Action<SocketIOEvent> callback)
        {
            if (!handlers.TryGetValue(ev, out List<Action<SocketIOEvent>> list))
            {
                handlers[ev] = list = new List<Action<SocketIOEvent>>();
            }
            list.Add(callback);
        }

        public void Emit(string ev)
        {
            Send(() => client.EmitAsync(ev));
        }

        public void Emit(string ev, JSONObject data)
        {
            JsonElement value = JsonDocument.Parse(data.ToString()).RootElement;
            Send(() => client.EmitAsync(ev, new object[] { value }));
        }

        public void Close()
        {
            Send(() => client.DisconnectAsync());
        }

        void OnDestroy()
        {
            Close();
        }

        /// <summary>Sends in order; a send that fails, such as one without a connection, is dropped.</summary>
        void Send(Func<Task> send)
        {
            sending = sending.ContinueWith(_ => client.Connected ? send() : Task.CompletedTask).Unwrap();
        }

        void Update()
        {
            while (received.TryDequeue(out SocketIOEvent e))
            {
                if (handlers.TryGetValue(e.name, out List<Action<SocketIOEvent>> list))
                {
                    foreach (Action<SocketIOEvent> handler in list)
                    {
                        handler(e);
                    }
                }
            }
        }
    }
}
