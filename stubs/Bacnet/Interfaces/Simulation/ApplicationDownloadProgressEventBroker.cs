// Stands in for the BACnet communication framework's download-progress broker: handlers subscribe by
// data type and get everything published with that type.
using System;
using System.Collections.Generic;
using System.Linq;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.Application;

namespace Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Simulation
{
    public class ApplicationDownloadProgressEventBroker : IApplicationDownloadProgressEventBroker
    {
        private readonly Dictionary<Type, List<Delegate>> _handlers = new Dictionary<Type, List<Delegate>>();

        public void Subscribe<T>(Action<T> handler)
        {
            lock (this._handlers)
            {
                List<Delegate> handlers;
                if (!this._handlers.TryGetValue(typeof(T), out handlers))
                {
                    handlers = new List<Delegate>();
                    this._handlers[typeof(T)] = handlers;
                }

                handlers.Add(handler);
            }
        }

        /// <summary>
        /// Calls the handlers of the data's type on the publishing thread.
        /// </summary>
        public void Publish<T>(T data)
        {
            List<Action<T>> handlers;
            lock (this._handlers)
            {
                List<Delegate> subscribed;
                handlers = this._handlers.TryGetValue(typeof(T), out subscribed) ? subscribed.Cast<Action<T>>().ToList() : new List<Action<T>>();
            }

            foreach (var handler in handlers)
            {
                handler(data);
            }
        }
    }
}
