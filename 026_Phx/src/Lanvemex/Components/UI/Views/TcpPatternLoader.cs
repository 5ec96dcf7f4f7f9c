/*
 * Runs a blocking TCP accept loop on port 13204 that serves one client at a time, reads each
 * client's stream into a pattern storage object while reporting progress to Monitor, and keeps the
 * most recent pattern that was read successfully. A consumer thread polls HasNewPattern and takes
 * the pattern with GetNewPattern, which hands each pattern over once. A semaphore guards that
 * handoff. Calling Stop from another thread stops the listener and ends the blocking accept with a
 * SocketException; interrupted errors are not logged.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Phx.Components.UI.Views.GA_Processor;

namespace Phx.Components.UI.Views
{
    public class TcpPatternLoader
    {
        private bool receivingPattern = false;
        private GA_PatternStorage patternStorage = null;
        private TcpListener server = null;
        private Semaphore semaphore;

        public TcpPatternLoader()
        {
            // The semaphore has an initial and maximum count of 1, so it acts as a lock around the
            // patternStorage field shared with the consumer.
            this.semaphore = new Semaphore(1, 1);
            this.Monitor = new GA_ProgressMonitor();
        }

        public void WaitForPatterns()
        {
            try
            {
                Int32 port = 13204;
                this.server = new TcpListener(IPAddress.Any, port);
                server.Start();

                // Enter the listening loop.
                while (true)
                {
                    TcpClient client = server.AcceptTcpClient();
                    // The flag stays true while one client's stream is being read.
                    IsReceivingPattern = true;

                    NetworkStream stream = client.GetStream();

                    GA_PatternStorageM1 patternStorage = new GA_PatternStorageM1();
                    // The new object is published only if ReadStream returns true. A failed read
                    // leaves any earlier unconsumed pattern in place.
                    if (patternStorage.ReadStream(stream, Monitor))
                    {
                        this.semaphore.WaitOne();
                        // This replaces an unconsumed earlier pattern, so only the newest is kept.
                        this.patternStorage = patternStorage;
                        this.semaphore.Release();
                    }

                    // Shutdown and end connection
                    client.Close();

                    IsReceivingPattern = false;
                }
            }
            catch (SocketException se)
            {
                if (se.SocketErrorCode != SocketError.Interrupted)
                {
                    Console.WriteLine("SocketException: {0}", se);
                }
            }
            finally
            {
                server.Stop();
            }
        }

        public void Stop()
        {
            this.server.Stop();
        }

        public Boolean HasNewPattern()
        {
            return this.patternStorage != null;
        }

        public GA_PatternStorage GetNewPattern()
        {
            this.semaphore.WaitOne();
            GA_PatternStorage patternStorage = this.patternStorage;
            // Clearing the field means later calls return null until another pattern arrives.
            this.patternStorage = null;
            this.semaphore.Release();
            return patternStorage;
        }

        public Boolean IsReceivingPattern
        {
            get { return this.receivingPattern; }
            set { this.receivingPattern = value; }
        }

        public GA_ProgressMonitor Monitor { get; set; }
    }
}
