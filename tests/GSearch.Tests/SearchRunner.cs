using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GSearch;
using Xunit;

// The tests share one stand-in service and the GSEARCH_SERVICE_URI setting, so they run one by one.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GSearch.Tests
{
    /// <summary>
    /// Starts the stand-in service on a free loopback port and points the library at it.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        readonly HttpListener listener;

        public ServiceFixture()
        {
            string address = SearchRunner.FreeAddress();
            listener = SearchService.Program.Start(address);
            Environment.SetEnvironmentVariable("GSEARCH_SERVICE_URI", address);
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }

    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }

    public class SearchEvents<T> where T : SearchEventArgs
    {
        public List<T> Progress = new List<T>();
        public T Complete;
        public T Failed;
    }

    /// <summary>
    /// Runs a search on a single-threaded synchronization context, as the window's dispatcher
    /// does, and gathers its events until the last one.
    /// </summary>
    public class SearchRunner : SynchronizationContext
    {
        readonly BlockingCollection<Tuple<SendOrPostCallback, object>> queue = new BlockingCollection<Tuple<SendOrPostCallback, object>>();

        public override void Post(SendOrPostCallback d, object state)
        {
            queue.Add(Tuple.Create(d, state));
        }

        public static string FreeAddress()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return "http://127.0.0.1:" + port + "/";
        }

        /// <summary>
        /// start gets the handlers for SearchProgressChanged, SearchComplete and SearchFailed.
        /// </summary>
        public static SearchEvents<T> Run<T>(Action<EventHandler<T>, EventHandler<T>, EventHandler<T>> start) where T : SearchEventArgs
        {
            SearchRunner runner = new SearchRunner();
            SynchronizationContext old = Current;
            SetSynchronizationContext(runner);
            try
            {
                SearchEvents<T> events = new SearchEvents<T>();
                bool done = false;
                start((s, e) => { events.Progress.Add(e); done |= SearchStatus.Error == e.Status; },
                      (s, e) => { events.Complete = e; done = true; },
                      (s, e) => { events.Failed = e; done = true; });
                while (!done)
                {
                    Tuple<SendOrPostCallback, object> item;
                    Assert.True(runner.queue.TryTake(out item, TimeSpan.FromSeconds(20)), "the search did not finish");
                    item.Item1(item.Item2);
                }
                return events;
            }
            finally
            {
                SetSynchronizationContext(old);
            }
        }
    }
}
